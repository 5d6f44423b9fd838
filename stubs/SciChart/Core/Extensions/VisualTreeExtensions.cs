// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System.Windows;
using System.Windows.Media;

namespace SciChart.Core.Extensions
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Walks up the visual tree from the element's parent and returns the first T, or null.
        /// </summary>
        public static T FindVisualParent<T>(this UIElement element) where T : UIElement
        {
            DependencyObject current = element == null ? null : VisualTreeHelper.GetParent(element);
            while (current != null)
            {
                if (current is T found)
                {
                    return found;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }
    }
}
