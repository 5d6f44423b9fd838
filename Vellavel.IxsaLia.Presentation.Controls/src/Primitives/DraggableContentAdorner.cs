/*
 * Hosts one element in an adorner layer above another element and lets the user drag it with the
 * left mouse button while keeping it inside the adorner's bounds. Attach and Detach put the
 * adorner on and off the layer, and Show and Remove add or take out the child. Show attaches first
 * when needed, and Detach removes the child before leaving the layer and resets the offset. While
 * the child is shown, its render transform is wrapped in a group that ends with the shared
 * _translate, and dragging only changes that translation. Mouse handlers sit on DragHandle when
 * one is set, and otherwise on the shown child.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    public sealed class DraggableContentAdorner : Adorner
    {
        private UIElement _child;
        private AdornerLayer _layer;
        private bool _isShow = false;

        /// <summary>
        /// An adorner added to a layer gets the layer as its parent, so a non-null Parent is taken
        /// to mean the adorner is on the layer.
        /// </summary>
        private bool attached => Parent != null;
        public bool IsAttached => attached;

        public bool IsShown => _isShow;

        public UIElement Child
        {
            get => _child;
            set
            {
                if (value == null || ReferenceEquals(value, _child)) return;
                ReplaceChild(value);
            }
        }

        private UIElement _dragHandle;

        public UIElement DragHandle
        {
            get => _dragHandle;
            set
            {
                // The old handle is unhooked before the new one is hooked, so only the current
                // handle starts drags; null leaves no separate handle, and a shown child is then
                // the handle.
                if (ReferenceEquals(_dragHandle, value)) return;
                DetachHandleEvents(_dragHandle ?? _child);
                _dragHandle = value;
                AttachHandleEvents(_dragHandle ?? (_isShow ? _child : null));
            }
        }

        // 拖拽相关
        private bool _dragging;
        private Point _dragStart;
        private double _startX;
        private double _startY;
        /// <summary>
        /// This one TranslateTransform is reused for every child and every Show, so the offset
        /// carries over when the child is swapped, until Detach zeroes it.
        /// </summary>
        private readonly TranslateTransform _translate = new TranslateTransform();

        // 子元素原始变换与变换开关
        private Transform _childOriginalTransform;
        private Point _childOriginalTransformOrigin;
        private bool _transformApplied;

        /// <summary>
        /// initialOffset only sets the starting translation; Detach later sets it to zero, not back
        /// to this value.
        /// </summary>
        public DraggableContentAdorner(UIElement adornedElement, UIElement content, Point? initialOffset = null)
            : base(adornedElement ?? throw new ArgumentNullException(nameof(adornedElement)))
        {
            _child = content ?? throw new ArgumentNullException(nameof(content));
            IsHitTestVisible = true;

            if (initialOffset.HasValue)
            {
                _translate.X = initialOffset.Value.X;
                _translate.Y = initialOffset.Value.Y;
            }
        }

        #region 附加与显示
        public void Attach()
        {
            if (attached) return;
            _layer = AdornerLayer.GetAdornerLayer(AdornedElement);
            _layer?.Add(this);
        }

        public void Detach()
        {
            if (!attached)
                return;

            // Removing the child first ends any drag and restores the child's original transform
            // before the adorner leaves the layer.
            Remove();

            _layer?.Remove(this);
            _layer = null;

            _translate.X = 0;
            _translate.Y = 0;
        }

        public void Show()
        {
            if (_isShow) return;
            if (!attached)
                Attach();

            AddVisualChild(_child);
            ApplyTransformToChild(_child);
            // The child gets mouse handlers here only when no DragHandle is set; a handle is
            // hooked by the DragHandle setter.
            if (_dragHandle == null)
                AttachHandleEvents(_child);
            UpdateLayer();

            _isShow = true;
        }

        public void Remove()
        {
            if (!_isShow) return;

            // A drag in progress is ended and its mouse capture released, so the handle does not
            // keep the mouse after the child is gone.
            if (_dragging)
            {
                var handle = _dragHandle ?? _child;
                handle?.ReleaseMouseCapture();
                _dragging = false;
            }

            if (_dragHandle == null)
                DetachHandleEvents(_child);

            RestoreChildTransform(_child);

            RemoveVisualChild(_child);

            _isShow = false;
        }
        #endregion

        #region 变更相关
        // 绑定句柄事件
        private void AttachHandleEvents(UIElement handle)
        {
            if (handle == null)
                return;

            handle.PreviewMouseLeftButtonDown += OnHandleMouseDown;
            handle.PreviewMouseMove += OnHandleMouseMove;
            handle.PreviewMouseLeftButtonUp += OnHandleMouseUp;
            handle.LostMouseCapture += OnHandleLostCapture;
        }

        private void DetachHandleEvents(UIElement handle)
        {
            if (handle == null)
                return;

            handle.PreviewMouseLeftButtonDown -= OnHandleMouseDown;
            handle.PreviewMouseMove -= OnHandleMouseMove;
            handle.PreviewMouseLeftButtonUp -= OnHandleMouseUp;
            handle.LostMouseCapture -= OnHandleLostCapture;
        }

        private void OnHandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;

            _dragging = true;
            // Positions are taken relative to the adorner, which does not move with the
            // translation, so the drag delta stays steady while the child moves.
            _dragStart = e.GetPosition(this);
            _startX = _translate.X;
            _startY = _translate.Y;

            (_dragHandle ?? _child).CaptureMouse();
            // Marking the preview press as handled keeps it from reaching elements inside the
            // handle; the capture just above keeps moves and the release arriving while the
            // pointer is outside the handle.
            e.Handled = true;
        }

        private void OnHandleMouseMove(object sender, MouseEventArgs e)
        {
            if (!_dragging) return;

            Point pos = e.GetPosition(this);
            double dx = pos.X - _dragStart.X;
            double dy = pos.Y - _dragStart.Y;

            // The new offset is the start plus the mouse delta: a start at (100, 50) with
            // translation (10, 0) and the pointer now at (130, 70) gives (40, 20), which is then
            // clamped.
            _translate.X = _startX + dx;
            _translate.Y = _startY + dy;

            ClampOffsets();
        }

        private void OnHandleMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!_dragging) return;
            _dragging = false;

            (_dragHandle ?? _child).ReleaseMouseCapture();
            e.Handled = true;
        }

        private void OnHandleLostCapture(object sender, MouseEventArgs e)
        {
            // Losing capture in any other way also ends the drag, so later moves do nothing until
            // the next press.
            _dragging = false;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Clamping again on resize keeps the panel in view when the adorned area shrinks; a
            // removed child is not in the tree and is left alone.
            if (_isShow)
                ClampOffsets();
        }

        /// <summary>
        /// Finds the child's rectangle in adorner coordinates, including its transforms, and shifts
        /// the translation so the child lies inside the adorner's render size. tlBase is the offset
        /// of a MatrixTransform set as the adorner's RenderTransform, and zero otherwise.
        /// </summary>
        private void ClampOffsets()
        {
            Size adornerSize = this.RenderSize; // 当前 Adorner 容器大小
            Size childSize = _child?.DesiredSize ?? default;

            Point tlBase = default(Point);
            if (RenderTransform is MatrixTransform mt)
            {
                tlBase.X += mt.Matrix.OffsetX;
                tlBase.Y += mt.Matrix.OffsetY;
            }

            Rect adornerBounds = new Rect(0, 0, adornerSize.Width, adornerSize.Height);
            Point childTopLeftInAdorner = _child.TranslatePoint(tlBase, this);
            Rect childBounds = new Rect(childTopLeftInAdorner.X, childTopLeftInAdorner.Y, _child.RenderSize.Width, _child.RenderSize.Height);


            // Past the left or top edge, the translation is set to minus tlBase. Past the right or
            // bottom edge, it shrinks by the overshoot: a 100-wide child at left 350 in a 400-wide
            // adorner ends 50 past the edge and moves 50 left.
            if (childBounds.Left < adornerBounds.Left)
                _translate.X = -tlBase.X;
            if (childBounds.Top < adornerBounds.Top)
                _translate.Y = -tlBase.Y;
            if (childBounds.Right > adornerBounds.Right)
                _translate.X -= (childBounds.Right - adornerBounds.Right);
            if (childBounds.Bottom > adornerBounds.Bottom)
                _translate.Y -= (childBounds.Bottom - adornerBounds.Bottom);
        }
        #endregion

        #region 子项管理
        private void UpdateLayer()
        {
            _layer?.Update(AdornedElement);
        }

        private void ApplyTransformToChild(UIElement target)
        {
            // The original transform and origin are saved so RestoreChildTransform can put them
            // back when the child is removed or replaced.
            _childOriginalTransform = target.RenderTransform;
            _childOriginalTransformOrigin = target.RenderTransformOrigin;

            TransformGroup group = new TransformGroup();
            if (_childOriginalTransform != null)
            {
                // An identity MatrixTransform adds nothing and is left out of the group.
                if (!(_childOriginalTransform is MatrixTransform mt) || !mt.Matrix.IsIdentity)
                {
                    group.Children.Add(_childOriginalTransform);
                }
            }

            // 添加平移变换
            group.Children.Add(_translate);
            // Because _translate is added last, the drag offset applies after the child's own
            // transform.
            target.RenderTransform = group;
            target.RenderTransformOrigin = _childOriginalTransformOrigin;
            _transformApplied = true;
        }

        private static class DoubleUtil
        {
            private const double Epsilon = 0.0001;
            public static bool AreClose(double a, double b) => Math.Abs(a - b) < Epsilon;
        }

        private void RestoreChildTransform(UIElement target)
        {
            if (!_transformApplied || target == null) return;
            target.RenderTransform = _childOriginalTransform;
            target.RenderTransformOrigin = _childOriginalTransformOrigin;
            _transformApplied = false;
        }

        private void ReplaceChild(UIElement newChild)
        {
            var old = _child;

            if (_dragging)
            {
                var handle = _dragHandle ?? old;
                handle?.ReleaseMouseCapture();
                _dragging = false;
            }

            DetachHandleEvents(old);

            RestoreChildTransform(old);

            RemoveVisualChild(old);

            // 设置新 Child
            _child = newChild ?? throw new ArgumentNullException(nameof(newChild));
            // While hidden, Show adds the new child and its transform.
            if (_isShow)
            {
                ApplyTransformToChild(_child);
                AddVisualChild(_child);
            }

            // The new child becomes the handle when there was no separate handle or when the old
            // child was the handle; the DragHandle setter then moves the mouse handlers.
            if (_dragHandle == null || ReferenceEquals(_dragHandle, old))
            {
                DragHandle = _child;
            }

            UpdateLayer();
        }
        #endregion

        #region 布局
        protected override Size MeasureOverride(Size constraint)
        {
            // Measuring with unlimited space lets the child take its natural size, while the
            // adorner claims the whole constraint so the child can be dragged across all of it.
            _child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return constraint;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var desired = _child.DesiredSize;
            // The child always sits at (0, 0); its place on screen comes only from the transform
            // group.
            _child.Arrange(new Rect(new Point(0, 0), desired));
            return finalSize;
        }

        /// <summary>
        /// The child is counted only while shown, matching the AddVisualChild in Show and the
        /// RemoveVisualChild in Remove.
        /// </summary>
        protected override int VisualChildrenCount => _isShow ? 1 : 0;

        protected override Visual GetVisualChild(int index) => _child;
        #endregion
    }
}
