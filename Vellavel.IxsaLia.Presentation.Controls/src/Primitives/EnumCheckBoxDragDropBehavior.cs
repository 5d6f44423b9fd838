/*
 * Attached properties let check boxes or list items be reordered by dragging a named drag handle,
 * and let ListBoxItems toggle a bound IsSelected flag when clicked. IsDraggable hooks mouse-down,
 * drag-over and drop. A press on the handle runs DoDragDrop with the item's DataContext under the
 * "DraggedItem" format and shows a DragAdorner that follows the window's PreviewDragOver. A drop
 * reorders the parent ItemsControl's ItemsSource list. Drag state is held in static fields shared
 * by every element, so one drag is tracked at a time, and the click toggle reads _dragSource to
 * stay out of a drag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    public static class EnumCheckBoxDragDropBehavior
    {
        public static void SetIsDraggable(DependencyObject element, bool value)
        {
            element.SetValue(IsDraggableProperty, value);
        }

        public static bool GetIsDraggable(DependencyObject element)
        {
            return (bool)element.GetValue(IsDraggableProperty);
        }

        /// <summary>
        /// Set to true on a FrameworkElement, it attaches the drag and drop handlers and turns on
        /// AllowDrop; set to false, it detaches them but leaves AllowDrop as it is. Other
        /// DependencyObjects are ignored.
        /// </summary>
        public static readonly DependencyProperty IsDraggableProperty =
            DependencyProperty.RegisterAttached(
                "IsDraggable",
                typeof(bool),
                typeof(EnumCheckBoxDragDropBehavior),
                new PropertyMetadata(false, OnIsDraggableChanged));

        public static void SetToggleSelectionOnClick(DependencyObject element, bool value)
        {
            element.SetValue(ToggleSelectionOnClickProperty, value);
        }

        public static bool GetToggleSelectionOnClick(DependencyObject element)
        {
            return (bool)element.GetValue(ToggleSelectionOnClickProperty);
        }

        /// <summary>
        /// Has an effect only on a ListBoxItem, where it hooks PreviewMouseLeftButtonUp; on any
        /// other element it is ignored.
        /// </summary>
        public static readonly DependencyProperty ToggleSelectionOnClickProperty =
            DependencyProperty.RegisterAttached(
                "ToggleSelectionOnClick",
                typeof(bool),
                typeof(EnumCheckBoxDragDropBehavior),
                new PropertyMetadata(false, OnToggleSelectionOnClickChanged));

        private static void OnIsDraggableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                // The changed callback runs only when the value really changes, so assigning true
                // twice does not subscribe the handlers twice.
                if ((bool)e.NewValue)
                {
                    element.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                    element.DragOver += OnDragOver;
                    element.Drop += OnDrop;
                    element.AllowDrop = true;
                }
                else
                {
                    element.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                    element.DragOver -= OnDragOver;
                    element.Drop -= OnDrop;
                }
            }
        }

        private static void OnToggleSelectionOnClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListBoxItem listBoxItem)
            {
                if ((bool)e.NewValue)
                {
                    listBoxItem.PreviewMouseLeftButtonUp += OnListBoxItemClick;
                }
                else
                {
                    listBoxItem.PreviewMouseLeftButtonUp -= OnListBoxItemClick;
                }
            }
        }

        /// <summary>
        /// Static drag state shared by every draggable element; it is set when a drag starts and
        /// cleared in the finally block once DoDragDrop returns.
        /// </summary>
        private static FrameworkElement _dragSource;
        private static Point _startPoint;
        private static object _dragData;
        private static AdornerLayer _adornerLayer;
        private static DragAdorner _dragAdorner;

        /// <summary>
        /// A drag starts on the press itself, with no movement threshold, and only when the press
        /// falls inside the template's DragHandle; other presses are left unhandled so normal
        /// clicks go on.
        /// </summary>
        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null) return;

            // Check if the click is on the drag handle (inner border) or the checkbox
            UIElement dragHandle = FindDragHandle(element);
            if (dragHandle != null)
            {
                Point clickPosition = e.GetPosition(dragHandle);
                // Bounds are in the handle's own coordinates, from (0,0) to its render size; a
                // press at (5,5) on a 16×16 handle is inside.
                Rect handleBounds = new Rect(0, 0, dragHandle.RenderSize.Width, dragHandle.RenderSize.Height);
                
                // Only allow drag if clicking on the inner border (drag handle)
                if (handleBounds.Contains(clickPosition))
                {
                    _dragSource = element;
                    _startPoint = e.GetPosition(null);
                    _dragData = element.DataContext;

                    try
                    {
                        // Capture mouse on the drag source element itself
                        _dragSource.CaptureMouse();
                        
                        // Mark event as handled to prevent default click behavior during drag
                        // This will prevent the checkbox click event from firing when we start dragging
                        e.Handled = true;
                        
                        // Create adorner for visual feedback
                        CreateDragAdorner(element);
                        
                        DataObject dataObject = new DataObject("DraggedItem", _dragData);
                        // DoDragDrop blocks until the drop or cancel, so the finally block runs
                        // only after the whole drag has finished.
                        DragDrop.DoDragDrop(element, dataObject, DragDropEffects.Move);
                    }
                    finally
                    {
                        // Always clean up, even if drag fails
                        RemoveDragAdorner();
                        if (_dragSource != null && _dragSource.IsMouseCaptured)
                        {
                            _dragSource.ReleaseMouseCapture();
                        }
                        // Cleared only after RemoveDragAdorner, which needs _dragSource to find
                        // the window and detach the drag-over handler.
                        _dragSource = null;
                        _dragData = null;
                    }
                }
            }
        }

        /// <summary>
        /// Tries the window's adorner layer first and then its content's. If neither exists, no
        /// adorner is made and no drag-over handler is attached, so RemoveDragAdorner later does
        /// nothing.
        /// </summary>
        private static void CreateDragAdorner(FrameworkElement dragElement)
        {
            // Get the root window to create adorner
            Window window = Window.GetWindow(dragElement);
            if (window == null) return;

            // Try to get adorner layer from window
            Visual rootVisual = window as Visual;
            _adornerLayer = AdornerLayer.GetAdornerLayer(rootVisual);
            
            // If not found, try to get from window content
            if (_adornerLayer == null)
            {
                _adornerLayer = AdornerLayer.GetAdornerLayer(window.Content as Visual);
            }
            
            if (_adornerLayer != null)
            {
                // Create adorner with semi-transparent effect
                _dragAdorner = new DragAdorner(
                    window.Content as UIElement ?? rootVisual as UIElement,
                    dragElement,
                    0.7, // Opacity 0.7 (70% visible)
                    0, // Will be updated on drag over
                    0  // Will be updated on drag over
                );
                
                // Set initial position
                Point mousePosition = Mouse.GetPosition(window);
                // Same offset as the drag-over handler: a mouse at (100, 50) places the preview at
                // (80, 40). This first position is not clamped to zero.
                _dragAdorner.UpdatePosition(mousePosition.X - 20, mousePosition.Y - 10);
                
                _adornerLayer.Add(_dragAdorner);
                
                // Mouse moves are not raised during DoDragDrop's loop, so the preview follows the
                // window's drag-over events instead
                window.PreviewDragOver += OnWindowPreviewDragOver;
            }
        }

        /// <summary>
        /// Acts only when both an adorner and a layer were set. The window is found again from
        /// _dragSource; if none is found, the layer is still cleaned up but the drag-over handler
        /// cannot be detached.
        /// </summary>
        private static void RemoveDragAdorner()
        {
            if (_dragAdorner != null && _adornerLayer != null)
            {
                // Remove window drag-over handler
                Window window = Window.GetWindow(_dragSource);
                if (window != null)
                {
                    window.PreviewDragOver -= OnWindowPreviewDragOver;
                }
                
                _adornerLayer.Remove(_dragAdorner);
                _dragAdorner = null;
                _adornerLayer = null;
            }
        }

        /// <summary>
        /// Positions are taken relative to the window that raised the event. A mouse at (10, 5)
        /// gives (-10, -5), which the clamps below turn into (0, 0).
        /// </summary>
        private static void OnWindowPreviewDragOver(object sender, DragEventArgs e)
        {
            // Update adorner position to follow mouse
            if (_dragAdorner != null)
            {
                Window window = sender as Window;
                if (window != null)
                {
                    Point mousePosition = e.GetPosition(window);
                    // Offset to keep the dragged item slightly visible below cursor
                    double offsetX = mousePosition.X - 20;
                    double offsetY = mousePosition.Y - 10;
                    
                    // Keep adorner from moving past the window's left and top edges
                    offsetX = Math.Max(0, offsetX);
                    offsetY = Math.Max(0, offsetY);
                    
                    _dragAdorner.UpdatePosition(offsetX, offsetY);
                }
            }
        }

        /// <summary>
        /// Only data carrying the "DraggedItem" format is accepted, and only as a move; anything
        /// else shows no drop effect and is left unhandled.
        /// </summary>
        private static void OnDragOver(object sender, DragEventArgs e)
        {
            if (sender is FrameworkElement targetElement && e.Data.GetDataPresent("DraggedItem"))
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            FrameworkElement targetElement = sender as FrameworkElement;
            if (targetElement == null) return;

            if (e.Data.GetDataPresent("DraggedItem"))
            {
                object draggedItem = e.Data.GetData("DraggedItem");
                object targetItem = targetElement.DataContext;

                // The != here compares references, so dropping an item onto itself does nothing;
                // nothing happens either when either DataContext is null.
                if (draggedItem != null && targetItem != null && draggedItem != targetItem)
                {
                    // Try to handle drop for CheckBox or ListBoxItem
                    if (targetElement is CheckBox || targetElement is ListBoxItem)
                    {
                        HandleDrop(targetElement, draggedItem, targetItem);
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree to the nearest ItemsControl. The reorder happens only when its
        /// ItemsSource is an IList that holds both items; without an ItemsSource, or with a
        /// non-list source, the drop is ignored.
        /// </summary>
        private static void HandleDrop(FrameworkElement targetElement, object draggedItem, object targetItem)
        {
            // Find the parent ItemsControl
            ItemsControl parent = FindParent<ItemsControl>(targetElement);
            if (parent != null)
            {
                var itemsSource = parent.ItemsSource;
                if (itemsSource != null)
                {
                    System.Collections.IList list = itemsSource as System.Collections.IList;
                    
                    if (list != null)
                    {
                        // IndexOf finds the first equal entry. For [A,B,C,D] with A dropped on C,
                        // oldIndex is 0 and newIndex is 2.
                        int oldIndex = list.IndexOf(draggedItem);
                        int newIndex = list.IndexOf(targetItem);

                        if (oldIndex >= 0 && newIndex >= 0)
                        {
                            // Try to use Move method if available (for ObservableCollection)
                            if (list is System.Collections.Specialized.INotifyCollectionChanged)
                            {
                                // ObservableCollection has Move method
                                var moveMethod = list.GetType().GetMethod("Move");
                                if (moveMethod != null)
                                {
                                    moveMethod.Invoke(list, new object[] { oldIndex, newIndex });
                                    return;
                                }
                            }
                            
                            // Fallback: manual remove and insert
                            object item = list[oldIndex];
                            list.RemoveAt(oldIndex);
                            list.Insert(newIndex, item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up an element named "DragHandle" in the element's own control template; it returns
        /// null for other element types, for no template, or for a template without that name.
        /// </summary>
        private static UIElement FindDragHandle(FrameworkElement element)
        {
            // Find the inner border (drag handle) within ListBoxItem or CheckBox template
            if (element is ListBoxItem listBoxItem)
            {
                var template = listBoxItem.Template;
                if (template != null)
                {
                    object handle = template.FindName("DragHandle", listBoxItem);
                    if (handle is UIElement dragHandle)
                        return dragHandle;
                }
            }
            else if (element is CheckBox checkBox)
            {
                var template = checkBox.Template;
                if (template != null)
                {
                    object handle = template.FindName("DragHandle", checkBox);
                    if (handle is UIElement dragHandle)
                        return dragHandle;
                }
            }
            return null;
        }

        /// <summary>
        /// The search starts with the given element itself, so an element that already is a T is
        /// returned; it follows only visual parents and returns null after passing the root.
        /// </summary>
        private static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            while (child != null)
            {
                if (child is T parent)
                    return parent;
                child = VisualTreeHelper.GetParent(child);
            }
            return null;
        }

        /// <summary>
        /// A click inside CheckBoxBorder toggles, a click inside DragHandle is left alone, and any
        /// other click toggles. A missing part gives Rect.Empty, which contains no point, so
        /// without a DragHandle every click toggles.
        /// </summary>
        private static void OnListBoxItemClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBoxItem listBoxItem && listBoxItem.DataContext != null)
            {
                // Don't toggle if we were dragging (mouse was captured)
                if (_dragSource != null) return;
                
                UIElement checkBoxBorder = FindElementByName<UIElement>(listBoxItem, "CheckBoxBorder");
                UIElement dragHandle = FindElementByName<UIElement>(listBoxItem, "DragHandle");
                
                Point clickPosition = e.GetPosition(listBoxItem);
                
                // Get bounds relative to listBoxItem
                Rect checkBoxBounds = checkBoxBorder != null 
                    ? new Rect(
                        new Point(VisualTreeHelper.GetOffset(checkBoxBorder).X, VisualTreeHelper.GetOffset(checkBoxBorder).Y),
                        checkBoxBorder.RenderSize) 
                    : Rect.Empty;
                Rect dragHandleBounds = dragHandle != null 
                    ? new Rect(
                        new Point(VisualTreeHelper.GetOffset(dragHandle).X, VisualTreeHelper.GetOffset(dragHandle).Y),
                        dragHandle.RenderSize) 
                    : Rect.Empty;
                
                // Clicking on the checkbox border toggles the IsSelected property
                if (checkBoxBounds.Contains(clickPosition))
                {
                    ToggleIsSelectedProperty(listBoxItem.DataContext);
                    e.Handled = true;
                    return;
                }
                
                // For other clicks outside the drag handle, toggle the IsSelected property
                if (!dragHandleBounds.Contains(clickPosition))
                {
                    ToggleIsSelectedProperty(listBoxItem.DataContext);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Uses reflection on the data object, and toggles only a public, writable IsSelected of
        /// type bool; any other type of data object is left unchanged.
        /// </summary>
        private static void ToggleIsSelectedProperty(object dataContext)
        {
            var isSelectedProperty = dataContext.GetType().GetProperty("IsSelected");
            if (isSelectedProperty != null && isSelectedProperty.PropertyType == typeof(bool) && isSelectedProperty.CanWrite)
            {
                bool currentValue = (bool)isSelectedProperty.GetValue(dataContext);
                isSelectedProperty.SetValue(dataContext, !currentValue);
            }
        }
        
        /// <summary>
        /// Two paths: when the parent is a Control with a template, the result of the template's
        /// name lookup is returned as is, and null is returned if the name is missing or of the
        /// wrong type. Otherwise the visual children are searched depth-first, and the first named
        /// match of type T is returned.
        /// </summary>
        private static T FindElementByName<T>(FrameworkElement parent, string name) where T : DependencyObject
        {
            if (parent == null || string.IsNullOrEmpty(name))
                return null;
            
            // Try to find in template
            var template = (parent as Control)?.Template;
            if (template != null)
            {
                // For a ListBoxItem caller with a template, this branch always ends the search, so
                // parts outside its template are not found.
                return template.FindName(name, parent) as T;
            }
            
            // Try to find in visual tree
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement fe && fe.Name == name)
                {
                    if (fe is T result)
                        return result;
                }
                if (child is FrameworkElement childFe)
                {
                    T found = FindElementByName<T>(childFe, name);
                    if (found != null)
                        return found;
                }
            }
            
            return null;
        }
    }
}
