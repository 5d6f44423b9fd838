/*
 * Closes the popup that hosts this content. The click handler walks up from the clicked button to
 * the enclosing Popup, closes it, and unchecks the ToggleButton that opened it, keeping the toggle
 * state in step with the popup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Vellavel.IxsaLia.Infrastructure.Utilities;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    public partial class SignalSellPopupView : UserControl
    {
        public SignalSellPopupView()
        {
            InitializeComponent();
        }

        // 点关闭按钮或取消按钮时收起 Popup
        private void CloseSignalSellPopup_Click(object sender, RoutedEventArgs e)
        {
            // If no Popup ancestor is found, the click does nothing.
            var popup = Utility.FindParent<Popup>(sender as DependencyObject);
            if (popup != null)
            {
                popup.IsOpen = false;
                // 同步把外部的 ToggleButton 取消选中（如果存在）
                if (popup.PlacementTarget is ToggleButton tb)
                    tb.IsChecked = false;
            }
        }
    }
}
