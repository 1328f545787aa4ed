/*
 * Walks up the WPF visual tree from an element and returns the nearest ancestor of type T. The
 * starting element itself is never returned, and reaching the tree root gives null.
 */
using System.Windows;
using System.Windows.Media;

namespace miviVel.Video.Management.Helpers
{
    public class UIHelper
    {
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null) return null;

            if (parentObject is T parent)
            {
                return parent;
            }
            else
            {
                // Each step recurses one parent higher, so the recursion depth equals the distance
                // to the match or to the root.
                return FindVisualParent<T>(parentObject);
            }
        }
    }
}
