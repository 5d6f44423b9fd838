/*
 * A content control whose look is set by two dependency properties. PanelStyle targets the Border
 * and HeaderStyle targets the header Grid, as the StyleTypedProperty attributes declare. Each
 * property starts from a default style taken from AttachPropertyEx.
 */
using Vellavel.IxsaLia.Infrastructure.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    [StyleTypedProperty(Property = "PanelStyle", StyleTargetType = typeof(Border))]
    [StyleTypedProperty(Property = "HeaderStyle", StyleTargetType = typeof(Grid))]
    public partial class BubblePanel : ContentControl
    {
        public BubblePanel()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default is read once, when the property is registered, so every panel that leaves
        /// HeaderStyle unset shares that one Style object. PanelStyle below works the same way.
        /// </summary>
        public static readonly DependencyProperty HeaderStyleProperty = DependencyProperty.Register("HeaderStyle", typeof(Style), typeof(BubblePanel), new PropertyMetadata(AttachPropertyEx.DefaultBubbleHeaderStyle));

        public Style HeaderStyle
        {
            get { return (Style)GetValue(HeaderStyleProperty); }
            set { SetValue(HeaderStyleProperty, value); }
        }

        public static readonly DependencyProperty PanelStyleProperty = DependencyProperty.Register("PanelStyle", typeof(Style), typeof(BubblePanel), new PropertyMetadata(AttachPropertyEx.DefaultBubblePanelStyle));

        public Style PanelStyle
        {
            get { return (Style)GetValue(PanelStyleProperty); }
            set { SetValue(PanelStyleProperty, value); }
        }
    }
}
