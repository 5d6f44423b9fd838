/*
 * Builds the content of the search window for one option's values with its own
 * StrategySearchOptionViewModel, whose data service comes from ServiceLocator.Current. Add passes
 * the committed option to AddFactorCommand and then closes the hosting window, while Cancel only
 * closes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonServiceLocator;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    /// <summary>
    /// 因子搜索窗口的内容：搜索并选择选项的取值，添加因子后关闭所在窗口
    /// </summary>
    public partial class StrategySearchOptionView : UserControl
    {
        private readonly StrategySearchOptionViewModel _viewModel;

        public StrategySearchOptionView(StrategyOptionItemVM optionItemVM)
        {
            InitializeComponent();
            // TryGetInstance gives null when no IStrategyDataService is registered, and the view
            // model then searches nothing.
            _viewModel = new StrategySearchOptionViewModel(optionItemVM, ServiceLocator.Current.TryGetInstance<IStrategyDataService>());
            DataContext = _viewModel;
        }

        /// <summary>
        /// 添加因子命令，参数为写回后的选项
        /// </summary>
        public ICommand AddFactorCommand { get; set; }

        private void OnAddFactorClick(object sender, RoutedEventArgs e)
        {
            // CommitToSource runs even when AddFactorCommand is null, so the chosen values are
            // written back to the option either way.
            AddFactorCommand?.Execute(_viewModel.CommitToSource());
            Window.GetWindow(this)?.Close();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this)?.Close();
        }
    }
}
