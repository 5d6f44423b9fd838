/*
 * An item container that the user can drag to a new position in its ItemsControl by a template
 * Thumb named PART_DragThumb. Drag start records the item's index and its top-left point in host
 * coordinates, and creates a DragDropAdorner. Each drag delta moves that adorner along
 * DropOrientation and moves a DropSlotAdorner marker next to the hovered item. On completion both
 * adorners are removed, the item under the pointer is found by hit testing, and a bubbling
 * ItemDropped event carries the start and target indices; this class does not reorder the items
 * itself. The drag state lives in the private fields and is meaningful only between drag start and
 * completion.
 */
using Vellavel.IxsaLia.Infrastructure.Extensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    [TemplatePart(Name = "PART_DragThumb", Type = typeof(Thumb))]
    public class SortableListItem : ContentControl
    {
        private Thumb _thumb;
        private ItemsControl _itemHost;
        /// <summary>
        /// This container index is captured at drag start. It decides whether the slot marker goes
        /// above or below the hovered item, and it becomes OriginalIndex in the drop event.
        /// </summary>
        private int _originalIndex;
        /// <summary>
        /// This is non-null only while a drag is active, and the delta and completion handlers use
        /// it to tell whether a drag really started.
        /// </summary>
        private DragDropAdorner _adorner;
        private Point _startPoint;
        /// <summary>
        /// This is created the first time a slot is shown and discarded by RemoveSlot. Leaving the
        /// items or ending the drag drops it, and the next ShowSlot builds a new one.
        /// </summary>
        private DropSlotAdorner _slotAdorner;

        static SortableListItem()
        {
            ItemDroppedEvent = EventManager.RegisterRoutedEvent("ItemDropped",
                RoutingStrategy.Bubble, typeof(EventHandler<ItemDroppedEventArgs>), typeof(SortableListItem));
            DropOrientationProperty = DependencyProperty.Register("DropOrientation", typeof(Orientation), typeof(SortableListItem), new PropertyMetadata(Orientation.Vertical));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SortableListItem), new FrameworkPropertyMetadata(typeof(SortableListItem)));
        }

        public event EventHandler<ItemDroppedEventArgs> ItemDropped
        {
            add
            {
                AddHandler(ItemDroppedEvent, value);
            }

            remove
            {
                RemoveHandler(ItemDroppedEvent, value);
            }
        }

        public static RoutedEvent ItemDroppedEvent;

        public static readonly DependencyProperty DropOrientationProperty;

        public Orientation DropOrientation
        {
            get { return (Orientation)GetValue(DropOrientationProperty); }
            set { SetValue(DropOrientationProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _thumb = GetTemplateChild("PART_DragThumb") as Thumb;
            // The owning ItemsControl is resolved once per template application; drag start does
            // nothing if the item has no such host.
            _itemHost = ItemsControl.ItemsControlFromItemContainer(this);
            if (_thumb is not null) {
                _thumb.DragStarted += Thumb_DragStarted;
                _thumb.DragDelta += Thumb_DragDelta;
                _thumb.DragCompleted += Thumb_DragCompleted;
            }
        }

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Without a host or a data item no drag begins, so _adorner stays null and the delta
            // and completion handlers also do nothing.
            if (_itemHost is null || DataContext is null) {
                return;
            }

            _originalIndex = _itemHost.ItemContainerGenerator.IndexFromContainer(this);
            _adorner = new DragDropAdorner(_itemHost, this);
            _startPoint = TranslatePoint(new Point(0, 0), _itemHost);
            // The adorner moves along one axis only, and the offset on the other axis is held at
            // 0.
            if (DropOrientation == Orientation.Vertical) {
                _adorner.SetOffsets(0, _startPoint.Y);
            }
            else {
                _adorner.SetOffsets(_startPoint.X, 0);
            }
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            UpdateDragAdorner(e);
            UpdateSlotLocation();
        }

        private void UpdateDragAdorner(DragDeltaEventArgs e)
        {
            if (_adorner is not null) {
                if (DropOrientation == Orientation.Vertical) {
                    // The offset is the start position plus the change reported by the Thumb,
                    // again along the drop axis only.
                    _adorner.SetOffsets(0, _startPoint.Y + e.VerticalChange);
                }
                else {
                    _adorner.SetOffsets(_startPoint.X + e.HorizontalChange, 0);
                }
            }
        }

        /// <summary>
        /// Hit-tests under the pointer and walks up the visual tree to the containing item; no item
        /// under the pointer hides the slot marker. A drag that never started shows no marker.
        /// </summary>
        private void UpdateSlotLocation()
        {
            var listBox = _itemHost;
            if (listBox is null || _adorner is null) {
                return;
            }

            var p = Mouse.GetPosition(listBox);
            DependencyObject? element = listBox.InputHitTest(p) as DependencyObject;
            while (element is not null && element is not SortableListItem) {
                element = VisualTreeHelper.GetParent(element);
            }

            var item = element as SortableListItem;
            if (item is null) {
                RemoveSlot();
                return;
            }

            var index = _itemHost.ItemContainerGenerator.IndexFromContainer(item);
            var y = item.TranslatePoint(new Point(0, 0), listBox).Y;
            // When the drag moves down the list, the slot goes under the hovered item; otherwise
            // it goes above. Dragging from index 1 over item 4 at y 90 with height 30 places the
            // slot at 120, while hovering over item 0 at y 0 places it at 0. Hovering over the
            // dragged item itself also gives the position above it.
            if (index > _originalIndex) {
                ShowSlot(listBox, y + item.ActualHeight, item.ActualWidth);
            } else {
                ShowSlot(listBox, y, item.ActualWidth);
            }
        }

        private void ShowSlot(ItemsControl listBox, double y, double width)
        {
            if (_slotAdorner is null) {
                _slotAdorner = new DropSlotAdorner(listBox);
            }

            _slotAdorner.SetSlotPosition(y, width);
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (_adorner is null) {
                return;
            }

            _adorner.Detach();
            _adorner = null;
            RemoveSlot();

            // The host is looked up again here instead of using _itemHost. The pointer position
            // decides the target, not the last slot marker.
            var listBox = ItemsControl.ItemsControlFromItemContainer(this);
            if (listBox is null) {
                return;
            }

            var p = Mouse.GetPosition(listBox);
            DependencyObject? element = listBox.InputHitTest(p) as DependencyObject;
            while (element is not null && element is not SortableListItem) {
                element = VisualTreeHelper.GetParent(element);
            }

            var item = element as SortableListItem;
            // No event is raised when the item is released outside any item or over the dragged
            // item itself. The target is the hovered container's index, so dragging index 1 onto
            // index 4 raises OriginalIndex 1 and TargetIndex 4.
            if (item is not null && item != this) {
                var targetIndex = listBox.ItemContainerGenerator.IndexFromContainer(item);
                var args = new ItemDroppedEventArgs(_originalIndex, targetIndex, ItemDroppedEvent);
                RaiseEvent(args);
            }
        }

        private void RemoveSlot()
        {
            _slotAdorner?.Remove();
            _slotAdorner = default;
        }
    }

    /// <summary>
    /// This is the payload of ItemDropped. Both indices are container positions in the host's item
    /// order, read during the drag.
    /// </summary>
    public class ItemDroppedEventArgs : RoutedEventArgs
    {
        public ItemDroppedEventArgs(int originalIndex, int targetIndex, RoutedEvent routedEvent)
            : base(routedEvent)
        {
            OriginalIndex = originalIndex;
            TargetIndex = targetIndex;
        }

        public int OriginalIndex { get; }
        public int TargetIndex { get; }
    }
}
