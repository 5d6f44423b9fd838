/*
 * Marks a drop slot with a dashed red horizontal line drawn over an adorned element. The
 * constructor puts the adorner on the element's layer, SetSlotPosition moves the line, and Remove
 * takes the adorner off the layer.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    public class DropSlotAdorner : Adorner
    {
        private readonly Line _line;
        private readonly AdornerLayer _layer;

        public DropSlotAdorner(UIElement adornedElement) : base(adornedElement)
        {
            _line = new Line
            {
                Stroke = Brushes.IndianRed,
                StrokeThickness = 2,
                StrokeDashArray = new DoubleCollection { 2, 1 },
                IsHitTestVisible = false
            };
            _layer = AdornerLayer.GetAdornerLayer(adornedElement);
            _layer?.Add(this);
            AddVisualChild(_line); // visual tree membership
        }

        /// <summary>
        /// The line is horizontal at height top and starts at the left edge: SetSlotPosition(40,
        /// 200) draws from (0, 40) to (200, 40).
        /// </summary>
        public void SetSlotPosition(double top, double width)
        {
            _line.X1 = 0; _line.Y1 = top;
            _line.X2 = width; _line.Y2 = top;
            InvalidateVisual();
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _line;

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The line gets the whole adorner area, so its coordinates are measured from the
            // adorned element's top left corner.
            _line.Arrange(new Rect(finalSize));
            return finalSize;
        }

        public void Remove() => _layer?.Remove(this);
    }
}
