/*
 * Makes an ItemsControl that wraps each item in a SortableListItem container.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    public class SortableItemsControl : ItemsControl
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SortableListItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items already of type SortableListItem serve as their own container and are not
            // wrapped again.
            return item is SortableListItem;
        }
    }
}
