/*
 * Lets an element be dragged with the left mouse button inside a Canvas, using attached
 * properties. Setting IsDragMove hooks preview mouse handlers. A press records the element's start
 * position and the mouse position in the parent canvas, found up the tree when ParentCanvas is
 * unset. Each move writes start plus total mouse offset to Left/Top, clamped to the canvas, and
 * release raises the bubbling DragMoved event if the element moved. Drag state lives in static
 * fields shared by every element, so only one drag is tracked at a time. Setting ParentCanvas also
 * makes canvas resizes rescale the element's position.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Vellavel.IxsaLia.Infrastructure.Extensions;
using SciChart.Core.Extensions;

namespace Vellavel.IxsaLia.Presentation.Controls.Common
{
    public class DragMoveHelper
    {
        /// <summary>
        /// When true, the element's mouse handlers are hooked; when false, they are removed.
        /// Elements that are not IInputElement are ignored.
        /// </summary>
        public static readonly DependencyProperty IsDragMoveProperty = DependencyProperty.RegisterAttached("IsDragMove", typeof(bool), typeof(DragMoveHelper),
                                                                                                        new PropertyMetadata(false, OnIsDragMovePropertyChanged));
        private static void OnIsDragMovePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is IInputElement item))
                return;
            if (e.OldValue == e.NewValue)
                return;
            if (!(e.NewValue is bool isMove))
                return;
            // The handlers are always detached before being attached, so setting true twice leaves
            // one subscription of each.
            SetDragMoveMonitor(item, isMove);
        }

        public static void SetIsDragMove(DependencyObject element, bool value)
        {
            element.SetValue(IsDragMoveProperty, value);
        }

        public static bool GetIsDragMove(DependencyObject element)
        {
            return (bool)element.GetValue(IsDragMoveProperty);
        }

        /// <summary>
        /// Defaults to true. After a drag that moved the element, release marks the preview event
        /// handled, so the ordinary MouseLeftButtonUp handlers that follow do not run. A plain
        /// click without movement is never marked.
        /// </summary>
        public static readonly DependencyProperty IsHandleToProperty = DependencyProperty.RegisterAttached("IsHandleTo", typeof(bool), typeof(DragMoveHelper),
                                                                                                        new PropertyMetadata(true));
        public static void SetIsHandleTo(DependencyObject element, bool value)
        {
            element.SetValue(IsHandleToProperty, value);
        }

        public static bool GetIsHandleTo(DependencyObject element)
        {
            return (bool)element.GetValue(IsHandleToProperty);
        }

        /// <summary>
        /// Setting this stores the element as the canvas's TargetElement and listens to the
        /// canvas's SizeChanged. A canvas holds only one target, so a later element naming the same
        /// canvas replaces the earlier one.
        /// </summary>
        public static readonly DependencyProperty ParentCanvasProperty = DependencyProperty.RegisterAttached("ParentCanvas", typeof(Canvas), typeof(DragMoveHelper),
                                                                                               new PropertyMetadata(null, OnParentCanvasPropertyChanged));

        private static void OnParentCanvasPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
                return;
            if (e.OldValue is Canvas parent)
                parent.SizeChanged -= OnParentCanvasSizeChanged;
            if (e.NewValue is Canvas newParent)
            {
                // Detaching first keeps a single SizeChanged subscription per canvas, even when
                // several elements name it.
                newParent.SizeChanged -= OnParentCanvasSizeChanged;
                // For non-FrameworkElement owners, the canvas is neither given a target nor
                // subscribed.
                if (!(d is FrameworkElement element))
                    return;
                SetTargetElement(newParent, element);
                newParent.SizeChanged += OnParentCanvasSizeChanged;
            }
        }


        /// <summary>
        /// Keeps the target at the same fraction of the free space (canvas size minus element
        /// size). Example: canvas width 500 to 700 with a 100-wide element gives scaleX = 600 / 400
        /// = 1.5, so Left 200 becomes 300, clamped to [0, ActualWidth - 100].
        /// </summary>
        private static void OnParentCanvasSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.PreviousSize == e.NewSize)
                return;
            Canvas parentCanvas = sender as Canvas;
            if (parentCanvas == null || !parentCanvas.IsLoaded)
                return;
            FrameworkElement dragMoveElement = GetTargetElement(parentCanvas);
            if (dragMoveElement == null)
                return;
            //Width
            bool anyMoved = false;
            double scaleX = (e.NewSize.Width - dragMoveElement.ActualWidth) / (e.PreviousSize.Width - dragMoveElement.ActualWidth);
            // An unchanged free width gives a scale of 1, so that axis is left alone.
            if (!(scaleX - 1).IsZero())
            {
                double newX = Math.Max(Math.Min(Canvas.GetLeft(dragMoveElement) * scaleX, (parentCanvas.ActualWidth - dragMoveElement.ActualWidth)), 0);
                Canvas.SetLeft(dragMoveElement, newX);
                anyMoved = true;
            }
            //Height
            double scaleY = (e.NewSize.Height - dragMoveElement.ActualHeight) / (e.PreviousSize.Height - dragMoveElement.ActualHeight);
            if (!(scaleY - 1).IsZero())
            {
                double newY = Math.Max(Math.Min(Canvas.GetTop(dragMoveElement) * scaleY, (parentCanvas.ActualHeight - dragMoveElement.ActualHeight)), 0);
                Canvas.SetTop(dragMoveElement, newY);
                anyMoved = true;
            }

            // DragMoved is raised only if at least one axis was rewritten.
            if (!anyMoved)
                return;
            dragMoveElement.RaiseEvent(new RoutedEventArgs(DragMovedEvent, dragMoveElement));
        }

        public static void SetParentCanvas(DependencyObject element, Canvas value)
        {
            element.SetValue(ParentCanvasProperty, value);
        }

        public static Canvas GetParentCanvas(DependencyObject element)
        {
            return (Canvas)element.GetValue(ParentCanvasProperty);
        }


        /// <summary>
        /// Held on the canvas, not on the dragged element. It is written only through a
        /// ParentCanvas change, which is why its setter is private.
        /// </summary>
        public static readonly DependencyProperty TargetElementProperty = DependencyProperty.RegisterAttached("TargetElement", typeof(FrameworkElement), typeof(DragMoveHelper),
                                                                                               new PropertyMetadata(null));
        private static void SetTargetElement(DependencyObject element, FrameworkElement value)
        {
            element.SetValue(TargetElementProperty, value);
        }

        public static FrameworkElement GetTargetElement(DependencyObject element)
        {
            return (FrameworkElement)element.GetValue(TargetElementProperty);
        }


        /// <summary>
        /// Bubbles from the dragged element when a drag ends with movement, or when a canvas resize
        /// moves it.
        /// </summary>
        public static readonly RoutedEvent DragMovedEvent = EventManager.RegisterRoutedEvent("DragMoved", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DragMoveHelper));

        public static void AddDragMovedHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).AddHandler(DragMovedEvent, handler);
        }
        public static void RemoveDragMovedHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(DragMovedEvent, handler);
        }

        /// <summary>
        /// Guards the static drag fields below, which every element with IsDragMove shares.
        /// </summary>
        private static readonly object Lock = new object();
        #region 拖拽监听
        /// <summary>
        /// The element being dragged; null when no drag is in progress. Its mouse-down mouse
        /// position and canvas position follow.
        /// </summary>
        private static FrameworkElement _input = null;
        private static Point? _lastMousePoint;
        private static Point? _lastPoint;
        /// <summary>
        /// _lastIsMoving turns true at the first real movement. _isCapture is true when
        /// OnMouseLeave took mouse capture that release must give back.
        /// </summary>
        private static bool _lastIsMoving;
        private static bool _isCapture = false;
        private static void SetDragMoveMonitor(IInputElement element, bool value)
        {
            element.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            element.MouseLeave -= OnMouseLeave;
            element.PreviewMouseMove -= OnPreviewMouseMove;
            element.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
            if (!value)
                return;
            element.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            element.PreviewMouseMove += OnPreviewMouseMove;
            element.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
            element.MouseLeave += OnMouseLeave;
        }

        /// <summary>
        /// Runs only while the left button is down and a drag is active. Capture goes to the
        /// dragged element, so later moves and the release still reach it after the pointer leaves.
        /// </summary>
        private static void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // 如果移动过程中鼠标移动到了父级之外而离开就需要重新绑定。
            if (e.LeftButton != MouseButtonState.Pressed || _input == null)
                return;
            _input.CaptureMouse();
            _isCapture = true;
        }

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
                return;
            lock (Lock)
            {

                // The button state is checked again inside the lock before the shared state is
                // overwritten.
                if (Mouse.LeftButton != MouseButtonState.Pressed)
                    return;
                FrameworkElement element = (FrameworkElement)sender;
                _input = element;
                _lastIsMoving = false;
                // Storing a looked-up canvas also fires OnParentCanvasPropertyChanged, which
                // registers this element as that canvas's resize target.
                Canvas parent = GetParentCanvas(element);
                if (parent == null)
                {
                    parent = element.TryFindParent<Canvas>();
                    SetParentCanvas(element, parent);
                }
                // Both points are in the canvas's coordinates, so the mouse offset can be added
                // straight to the element's start position.
                _lastPoint = GetCanvasPoint(parent, element);
                _lastMousePoint = Mouse.GetPosition(parent);
            }
        }

        private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Only moves on the element pressed last are handled, and only when it has a canvas.
            if (_input != sender || GetParentCanvas(_input) == null)
                return;
            lock (Lock)
            {

                FrameworkElement element = _input;
                if (element != sender)
                    return;
                Canvas parent = GetParentCanvas(element);
                if (parent == null)
                    return;
                // The offset is measured from the press, not from the previous move, so the
                // position is always start + offset. Example: start (50,40), offset (30,-10) gives
                // (80,30). In a 400x300 canvas with a 100x50 element, X is clamped to at most 300.
                Vector v = Mouse.GetPosition(parent) - _lastMousePoint.Value;
                // Once the element has moved, an axis back at its start coordinate is placed too,
                // so the element returns to its start position on that axis.
                if (v.X.IsZero() && v.Y.IsZero() && !_lastIsMoving)
                    return;
                if (!v.X.IsZero() || _lastIsMoving)
                {
                    double newX = _lastPoint.Value.X + v.X;
                    double finalX = Math.Max(0, Math.Min(newX, parent.ActualWidth - element.ActualWidth));
                    // Clearing Right leaves Left as the only horizontal anchor, which
                    // GetCanvasPoint then reads on the next press.
                    Canvas.SetRight(element, double.NaN);
                    Canvas.SetLeft(element, finalX);
                    _lastIsMoving = true;
                }
                if (!v.Y.IsZero() || _lastIsMoving)
                {
                    double newY = _lastPoint.Value.Y + v.Y;
                    double finalY = Math.Max(0, Math.Min(newY, parent.ActualHeight - element.ActualHeight));
                    // Clearing Bottom likewise leaves Top as the vertical anchor.
                    Canvas.SetBottom(element, double.NaN);
                    Canvas.SetTop(element, finalY);
                    _lastIsMoving = true;
                }

            }
        }

        private static void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releases on any element other than the one being dragged are ignored.
            if (_input != sender)
                return;
            lock (Lock)
            {
                FrameworkElement element = _input;
                //移动状态
                bool isMoving = _lastIsMoving;

                // Capture taken in OnMouseLeave is given back here.
                if (_isCapture)
                {
                    if (element != sender)
                    {
                        ((UIElement)sender).ReleaseMouseCapture();
                        return;
                    }
                    else
                    {
                        element.ReleaseMouseCapture();
                    }
                }

                // The drag state is cleared before DragMoved is raised, so handlers see no drag in
                // progress.
                _input = null;
                _lastMousePoint = null;
                _lastPoint = null;
                if (GetIsHandleTo(element) && isMoving)
                {
                    element.ReleaseMouseCapture();
                    e.Handled = true;
                }
                if (isMoving)
                {
                    element.RaiseEvent(new RoutedEventArgs(DragMovedEvent, element));
                }

                // The flags are reset last, so the next press starts with no capture and no
                // movement.
                _isCapture = false;
                _lastIsMoving = false;
            }
        }

        /// <summary>
        /// Turns the element's Canvas attachment into a top-left point. A Right or Bottom offset is
        /// converted through the canvas and element sizes. Example: canvas 400 wide, element 100
        /// wide, Right 20 gives X = 280. An axis with neither value set gives 0.
        /// </summary>
        private static Point GetCanvasPoint(Canvas canvas, FrameworkElement element)
        {
            Point returnPoint = new Point();
            double left = Canvas.GetLeft(element);
            double right = Canvas.GetRight(element);
            if (!left.IsNaN())
            {
                returnPoint.X = left;
            }
            else if (!right.IsNaN())
            {
                var xPoint = canvas.ActualWidth - element.ActualWidth - right;
                returnPoint.X = xPoint;
            }
            double top = Canvas.GetTop(element);
            double bottom = Canvas.GetBottom(element);
            if (!top.IsNaN())
            {
                returnPoint.Y = top;
            }
            else if (!bottom.IsNaN())
            {
                var yPoint = canvas.ActualHeight - element.ActualHeight - bottom;
                returnPoint.Y = yPoint;
            }
            return returnPoint;
        }

        #endregion
    }
}
