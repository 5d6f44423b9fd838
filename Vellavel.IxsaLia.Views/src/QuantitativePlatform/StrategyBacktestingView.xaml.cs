/*
 * Code-behind for the backtest view. It builds its own view model around a data service from the
 * service locator and loads the backtest for SignCode against BenchmarkName on first load. On save
 * it runs SaveStrategyCommand if saving succeeds, or re-enables the button if it fails.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonServiceLocator;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    /// <summary>
    /// 回测分析：SignCode 策略对 BenchmarkName 的回测；保存后执行 SaveStrategyCommand
    /// </summary>
    public partial class StrategyBacktestingView : UserControl
    {
        private readonly StrategyBacktestingViewModel _viewModel;

        public StrategyBacktestingView()
        {
            InitializeComponent();
            // TryGetInstance gives null when no service is registered; the view model then loads
            // and saves nothing.
            _viewModel = new StrategyBacktestingViewModel(ServiceLocator.Current.TryGetInstance<IStrategyDataService>());
            DataContext = _viewModel;
            // 属性由调用方在创建后设置，加载时才读
            Loaded += StrategyBacktestingView_Loaded;
        }

        public string SignCode { get; set; }

        /// <summary>
        /// 1 策略比较器，2 策略评分器
        /// </summary>
        public int StrategyType { get; set; }

        public string BenchmarkName { get; set; }

        public bool IsSaveButtonVisible { get; set; }

        public ICommand CloseWindowCommand { get; set; }

        /// <summary>
        /// 策略保存成功后执行
        /// </summary>
        public ICommand SaveStrategyCommand { get; set; }

        private async void StrategyBacktestingView_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the load run once, even if the control is loaded again after
            // being moved in the visual tree.
            Loaded -= StrategyBacktestingView_Loaded;
            SaveButton.Visibility = IsSaveButtonVisible ? Visibility.Visible : Visibility.Collapsed;
            await _viewModel.LoadAsync(SignCode, BenchmarkName);
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            CloseWindowCommand?.Execute(null);
        }

        private async void OnSaveClick(object sender, RoutedEventArgs e)
        {
            // Disabled first so another click cannot start a second save while one is pending; it
            // stays disabled after a successful save.
            SaveButton.IsEnabled = false;
            if (await _viewModel.SaveAsync(SignCode, StrategyType))
            {
                SaveStrategyCommand?.Execute(null);
                return;
            }
            SaveButton.IsEnabled = true;
        }
    }
}
