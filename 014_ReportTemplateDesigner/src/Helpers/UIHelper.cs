/*
 * Helpers that walk the WPF visual tree. They search upward for the nearest ancestor of a type,
 * optionally with a given Name, or downward depth-first for a named descendant. Every search is
 * recursive and returns null when nothing matches.
 */
using System.Windows;
using System.Windows.Media;

namespace ReportTemplateDesigner.Helpers
{
    public static class UIHelper
    {
        /// <summary>
        /// 查找祖先元素
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            // The child itself is never tested; the search starts at its visual parent and returns
            // null once it passes the root.
            var parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null) return null;

            if (parentObject is T parent)
            {
                return parent;
            }
            return FindVisualParent<T>(parentObject);
        }

        public static T FindVisualParent<T>(DependencyObject child, string name) where T : DependencyObject
        {
            var parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null) return null;

            // An ancestor matches only if it is a T and its Name equals name. A T with a different
            // name is skipped, and the walk continues upward.
            if (parentObject is T parent && parent.GetValue(FrameworkElement.NameProperty).ToString() == name)
            {
                return parent;
            }
            return FindVisualParent<T>(parentObject, name);
        }

        /// <summary>
        /// 查找某个xaml命名控件的子控件
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj, string name) where T : DependencyObject
        {
            T childControl = null;
            // The search is depth-first. Each child is tested, then its whole subtree is searched
            // before the next sibling, so the first match in that order wins.
            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(obj); i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child is T templateChild && templateChild.GetValue(FrameworkElement.NameProperty).ToString() == name)
                {
                    return templateChild;
                }
                childControl = FindVisualChild<T>(child, name);
                if (childControl != null)
                {
                    return childControl;
                }
            }

            return childControl;
        }
    }
}
