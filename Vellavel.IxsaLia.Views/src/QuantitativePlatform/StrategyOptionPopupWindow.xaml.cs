/*
 * WPF window code-behind that only loads the layout defined in its XAML.
 */
using System.Windows;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    /// <summary>
    /// StrategyOptionPopupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StrategyOptionPopupWindow : Window
    {
        public StrategyOptionPopupWindow()
        {
            // Builds the XAML-declared elements; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
