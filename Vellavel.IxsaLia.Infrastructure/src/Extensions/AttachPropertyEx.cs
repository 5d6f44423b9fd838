using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Vellavel.IxsaLia.Infrastructure.Extensions
{
    /// <summary>
    /// Shared default styles.
    /// </summary>
    public static class AttachPropertyEx
    {
        /// <summary>
        /// Header Grid of a bubble panel: a dark strip.
        /// </summary>
        public static Style DefaultBubbleHeaderStyle { get; } = CreateStyle(typeof(Grid),
            new Setter(Panel.BackgroundProperty, new SolidColorBrush(Color.FromRgb(0x2B, 0x2F, 0x38))),
            new Setter(FrameworkElement.MinHeightProperty, 24.0));

        /// <summary>
        /// Outer Border of a bubble panel: dark, rounded, with a thin border.
        /// </summary>
        public static Style DefaultBubblePanelStyle { get; } = CreateStyle(typeof(Border),
            new Setter(Border.BackgroundProperty, new SolidColorBrush(Color.FromRgb(0x1E, 0x21, 0x28))),
            new Setter(Border.BorderBrushProperty, new SolidColorBrush(Color.FromRgb(0x3C, 0x41, 0x4C))),
            new Setter(Border.BorderThicknessProperty, new Thickness(1)),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(4)));

        private static Style CreateStyle(System.Type targetType, params Setter[] setters)
        {
            var style = new Style(targetType);
            foreach (var setter in setters)
            {
                style.Setters.Add(setter);
            }
            // Sealed (and its brushes frozen) so it can serve as a dependency property's default.
            style.Seal();
            return style;
        }
    }
}
