using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Vellavel.IxsaLia.Infrastructure.Helpers
{
    /// <summary>
    /// Steps up the element tree.
    /// </summary>
    public static class TreeHelper
    {
        /// <summary>
        /// The visual parent, else the logical one. The logical step is what leads from a Popup's content
        /// (whose visual tree ends at the popup's own root) to the Popup, and from a content element such
        /// as a Run to its owner.
        /// </summary>
        public static DependencyObject GetParent(DependencyObject child)
        {
            if (child == null)
            {
                return null;
            }
            DependencyObject parent = null;
            if (child is Visual || child is Visual3D)
            {
                parent = VisualTreeHelper.GetParent(child);
            }
            return parent ?? LogicalTreeHelper.GetParent(child);
        }
    }
}
