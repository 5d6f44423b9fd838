/*
 * Loads one backtest result and saves a strategy through an optional data service, reporting
 * failures as text in Message instead of throwing. Both calls catch any exception from the
 * service, and a successful call clears Message.
 */
using System;
using System.Threading.Tasks;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    /// <summary>
    /// 回测分析：取策略对基准的回测结果，保存策略到我的策略
    /// </summary>
    public class StrategyBacktestingViewModel : ObservableViewModel
    {
        private readonly IStrategyDataService _dataService;
        private BacktestResult _result;
        private string _benchmarkName;
        private string _message;

        /// <param name="dataService">may be null: nothing loads or saves</param>
        public StrategyBacktestingViewModel(IStrategyDataService dataService)
        {
            _dataService = dataService;
        }

        /// <summary>
        /// 回测结果；未取到时为 null
        /// </summary>
        public BacktestResult Result
        {
            get { return _result; }
            private set { SetProperty(ref _result, value); }
        }

        /// <summary>
        /// 对比基准
        /// </summary>
        public string BenchmarkName
        {
            get { return _benchmarkName; }
            private set { SetProperty(ref _benchmarkName, value); }
        }

        /// <summary>
        /// 加载或保存失败的说明；成功时为 null
        /// </summary>
        public string Message
        {
            get { return _message; }
            private set { SetProperty(ref _message, value); }
        }

        public async Task LoadAsync(string signCode, string benchmarkName)
        {
            // Set before the service check, so the benchmark name shows even when nothing can
            // load.
            BenchmarkName = benchmarkName;
            if (_dataService == null)
            {
                // Without a service, Result and Message stay as they were.
                return;
            }
            try
            {
                // On failure Result keeps its previous value, possibly null, and Message explains
                // the error.
                Result = await _dataService.GetBacktestAsync(signCode, benchmarkName);
                Message = null;
            }
            catch (Exception ex)
            {
                Message = "加载回测失败：" + ex.Message;
            }
        }

        /// <summary>
        /// 保存策略；true 表示已保存
        /// </summary>
        public async Task<bool> SaveAsync(string signCode, int strategyType)
        {
            if (_dataService == null)
            {
                // Without a service the save reports false and leaves Message unchanged.
                return false;
            }
            try
            {
                // The view re-enables its save button when this returns false, so a failed save
                // can be retried.
                await _dataService.SaveStrategyAsync(signCode, strategyType);
                Message = null;
                return true;
            }
            catch (Exception ex)
            {
                Message = "保存策略失败：" + ex.Message;
                return false;
            }
        }
    }
}
