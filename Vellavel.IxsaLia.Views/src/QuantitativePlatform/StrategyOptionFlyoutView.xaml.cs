/*
 * Hosts the option editor of a flyout: the inner OptionView gets a PendingOptionItemVM wrapped
 * around the given option, and the CloseRequested event that the inner editor raises reaches
 * handlers attached to this control.
 */
using System.Windows;
using System.Windows.Controls;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    /// <summary>
    /// 因子选项的浮层（PopupType 1）：在编辑副本上勾选，添加因子时写回并交给 AddFactorCommand
    /// </summary>
    public partial class StrategyOptionFlyoutView : UserControl
    {
        public StrategyOptionFlyoutView(StrategyOptionItemVM optionItemVM)
        {
            InitializeComponent();
            // The DataContext is set after InitializeComponent, because the named OptionView
            // element exists only once the markup is loaded.
            OptionView.DataContext = new PendingOptionItemVM(optionItemVM);
        }

        /// <summary>
        /// 关闭或添加因子后请求关闭浮层（内部编辑视图冒泡上来的 CloseRequested）
        /// </summary>
        public event RoutedEventHandler CloseRequested
        {
            add { AddHandler(StrategyOptionPopupView.CloseRequestedEvent, value); }
            remove { RemoveHandler(StrategyOptionPopupView.CloseRequestedEvent, value); }
        }
    }
}
