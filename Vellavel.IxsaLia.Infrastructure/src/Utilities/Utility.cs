using System.Windows;
using System.Windows.Media;
using Vellavel.IxsaLia.Infrastructure.Helpers;

namespace Vellavel.IxsaLia.Infrastructure.Utilities
{
    public static class Utility
    {
        /// <summary>
        /// The first visual descendant of type T (depth first, the element itself excluded), or null.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The nearest ancestor of type T (the element itself excluded), or null; walks visual parents and,
        /// where they end, logical ones, so it reaches the Popup that holds an element.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parent = TreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = TreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
