/*
 * Draws a 70% opaque picture of a control, painted through a VisualBrush, over an adorned element
 * during a drag. The constructor adds the adorner to the element's adorner layer. SetOffsets moves
 * the picture by changing the translation that GetDesiredTransform appends, and Detach takes the
 * adorner off the layer. Hit testing is off for both the adorner and the picture, so the pointer
 * still reaches the elements beneath them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    /// <summary>
    /// 拖拽 DropVisual 时，Dragged 放置目标的装饰器
    /// 拖拽图标命中检测属性设置为不可视
    /// </summary>
    public class DragDropAdorner : Adorner
    {
        private readonly UIElement _child;
        private readonly AdornerLayer _adornerLayer;

        public double LeftOffset { get; private set; }

        public double TopOffset { get; private set; }

        public DragDropAdorner(UIElement adornedElement, Control dropVisual)
            : base(adornedElement)
        {
            _child = CreateDragVisual(dropVisual);
            _adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            _adornerLayer?.Add(this);

            IsHitTestVisible = false;
        }

        private Rectangle CreateDragVisual(Control dropVisual)
        {
            var visualBrush = new VisualBrush(dropVisual)
            {
                Stretch = Stretch.Uniform
            };

            // Width and height leave out the padding and Margin adds it back, so a 100-wide
            // control with padding 5 on each side gives a 90-wide rectangle filling the same 100.
            return new Rectangle
            {
                Width = dropVisual.ActualWidth - (dropVisual.Padding.Left + dropVisual.Padding.Right),
                Height = dropVisual.ActualHeight - (dropVisual.Padding.Top + dropVisual.Padding.Bottom),
                Margin = dropVisual.Padding,
                Fill = visualBrush,
                Opacity = 0.7,
                IsHitTestVisible = false
            };
        }

        public void SetOffsets(double left, double top)
        {
            LeftOffset = left;
            TopOffset = top;
            // Update makes the layer ask for the desired transform again, which picks up the new
            // offsets.
            _adornerLayer?.Update(AdornedElement);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _child;

        // 测量
        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        // 摆放
        protected override Size ArrangeOverride(Size finalSize)
        {
            _child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        // 变换
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            // The translation comes after the layer's own transform, so SetOffsets(20, 30) moves
            // the picture 20 right and 30 down from where the layer would place it.
            return new GeneralTransformGroup
            {
                Children = { base.GetDesiredTransform(transform), new TranslateTransform(LeftOffset, TopOffset) }
            };
        }

        public void Detach()
        {
            _adornerLayer?.Remove(this);
        }
    }
}
