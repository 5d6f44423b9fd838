/*
 * Draws a snapshot of a dragged element over another element during drag and drop. The snapshot is
 * a rectangle painted with a VisualBrush of the dragged visual at its ActualWidth and
 * ActualHeight. The adorner lays the rectangle out at its own origin and moves it by adding a
 * translation in GetDesiredTransform.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    /// <summary>
    /// 拖拽时跟随鼠标的半透明预览；位置相对被装饰元素的左上角
    /// </summary>
    public class DragAdorner : Adorner
    {
        private readonly Rectangle _child;
        private double _left;
        private double _top;

        public DragAdorner(UIElement adornedElement, FrameworkElement dragVisual, double opacity, double left, double top)
            : base(adornedElement)
        {
            _child = new Rectangle
            {
                Width = dragVisual.ActualWidth,
                Height = dragVisual.ActualHeight,
                Fill = new VisualBrush(dragVisual),
                Opacity = opacity
            };
            // The rectangle renders only because it is registered as a visual child and returned
            // by VisualChildrenCount and GetVisualChild.
            AddVisualChild(_child);
            _left = left;
            _top = top;
            // 预览不参与命中测试，拖放事件落到下面的目标上
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Stores the new offset and has the adorner layer update, which queries
        /// GetDesiredTransform again; before the adorner is in a layer, only the offset is stored.
        /// </summary>
        public void UpdatePosition(double left, double top)
        {
            _left = left;
            _top = top;
            (Parent as AdornerLayer)?.Update(AdornedElement);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _child;

        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _child.Arrange(new Rect(_child.DesiredSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            return new GeneralTransformGroup
            {
                Children = { base.GetDesiredTransform(transform), new TranslateTransform(_left, _top) }
            };
        }
    }
}
