/*
 * Walks up the WPF visual tree from a child and returns its nearest ancestor of type T. It returns
 * null when the root is reached first.
 */
using System.Windows;
using System.Windows.Media;

namespace DicomDisplayPlugin.Common.Utilities
{
    public class UIHelper
    {
        public static T FindVisualParent<T>(DependencyObject child)
            where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
            {
                return null;
            }
            if (parentObject is T parent)
            {
                return parent;
            }
            // Recursion goes one level per call, and the child itself is never tested, only its
            // ancestors.
            return FindVisualParent<T>(parentObject);
        }
    }
}
