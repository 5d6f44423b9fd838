/*
 * Shows a faded snapshot of a dragged row above the adorned element. The constructor paints the
 * visual into a rectangle through a VisualBrush and records where inside the row the pointer
 * grabbed it. Each later mouse position passed to UpdatePosition only moves a translate transform,
 * so no layout pass is needed.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls
{
    internal class DragRowAdorner : Adorner
    {
        private readonly UIElement _child;
        private readonly TranslateTransform _transform;
        private readonly Point _initialOffset;

        public DragRowAdorner(UIElement adornedElement, Visual visual, Point initialMousePosition)
            : base(adornedElement)
        {
            // Create a brush from the visual to be used as content of rectangle
            var brush = new VisualBrush(visual)
            {
                Opacity = 0.7,
                Stretch = Stretch.None,
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Top
            };

            // Determine size of the row
            var fe = visual as FrameworkElement;
            // A visual that is not a FrameworkElement has no ActualWidth or ActualHeight, so a
            // fixed 100 by 30 box is used instead.
            var width = fe != null ? fe.ActualWidth : 100;
            var height = fe != null ? fe.ActualHeight : 30;

            // Create the rectangle that we'll use as "Adorner"
            var rectangle = new System.Windows.Shapes.Rectangle
            {
                Width = width,
                Height = height,
                Fill = brush,
                IsHitTestVisible = false
            };

            _transform = new TranslateTransform();
            rectangle.RenderTransform = _transform;
            _child = rectangle;
            AddVisualChild(_child);

            // Calculate offset from mouse position to row start
            var ui = visual as UIElement;
            // If the visual is not a UIElement, the offset stays (0,0) and the snapshot's top-left
            // corner sits on the pointer.
            if (ui != null)
            {
                var rowPos = ui.TranslatePoint(new Point(0, 0), adornedElement);
                _initialOffset = new Point(
                    initialMousePosition.X - rowPos.X,
                    initialMousePosition.Y - rowPos.Y
                );
            }

            // Initial position
            UpdatePosition(initialMousePosition);
        }

        /// <summary>
        /// Positions must be in the adorned element's coordinates, like the constructor's mouse
        /// position. Example: a row grabbed at (120,45) with its corner at (0,40) gives offset
        /// (120,5), so a later (130,80) moves the snapshot to (10,75).
        /// </summary>
        public void UpdatePosition(Point currentMousePosition)
        {
            _transform.X = currentMousePosition.X - _initialOffset.X;
            _transform.Y = currentMousePosition.Y - _initialOffset.Y;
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
            _child.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
