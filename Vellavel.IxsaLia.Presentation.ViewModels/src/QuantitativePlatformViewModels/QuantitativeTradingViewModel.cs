using System;
using System.Collections.ObjectModel;
using System.Threading;
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Presentation.ViewModels.Common.Dialog;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;

namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels
{
    /// <summary>
    /// 量化交易：视图显示期间定时从服务端更新日志、委托和持仓。
    /// </summary>
    public class QuantitativeTradingViewModel : ObservableViewModel
    {
        /// <summary>
        /// 更新间隔（毫秒）。
        /// </summary>
        public const int UpdateInterval = 3000;

        private readonly IDialogManager _dialogManager;
        private readonly IStrategyDataService _dataService;
        private Timer _timer;
        private int _updating;
        /// <summary>
        /// The last update failed and its message was shown; cleared by an update that succeeds.
        /// </summary>
        private bool _failureShown;

        /// <param name="dialogManager">may be null: messages are dropped</param>
        /// <param name="dataService">may be null: nothing updates</param>
        public QuantitativeTradingViewModel(IDialogManager dialogManager, IStrategyDataService dataService)
        {
            _dialogManager = dialogManager;
            _dataService = dataService;
        }

        public ObservableCollection<TradingLogItem> LogList { get; } = new ObservableCollection<TradingLogItem>();

        public ObservableCollection<TradingOrderItem> OrderList { get; } = new ObservableCollection<TradingOrderItem>();

        public ObservableCollection<TradingPositionItem> PositionList { get; } = new ObservableCollection<TradingPositionItem>();

        /// <summary>
        /// 视图每次 Loaded：开始定时更新（已在更新时不重复开始）。
        /// </summary>
        public void OnViewLoaded()
        {
            if (_dataService != null && _timer == null)
            {
                _timer = new Timer(Update, null, 0, UpdateInterval);
            }
        }

        /// <summary>
        /// 视图每次 Unloaded：停止定时更新。
        /// </summary>
        public void Cleanup()
        {
            _timer?.Dispose();
            _timer = null;
        }

        /// <summary>
        /// Runs on a timer thread and handles every failure itself; a tick that finds the previous update
        /// still running is skipped. The lists change on the UI thread. A failure is shown once until an
        /// update succeeds again.
        /// </summary>
        private async void Update(object state)
        {
            if (Interlocked.Exchange(ref _updating, 1) == 1)
            {
                return;
            }
            try
            {
                var tradingState = await _dataService.GetTradingStateAsync();
                ServiceManager.MainDispatcher.BeginInvoke(VDispatcherPriority.Normal, () =>
                {
                    // Logs only grow: the new ones are appended, so the rows shown stay in place.
                    if (tradingState.Logs.Count < LogList.Count)
                    {
                        LogList.Clear();
                    }
                    for (int i = LogList.Count; i < tradingState.Logs.Count; i++)
                    {
                        LogList.Add(tradingState.Logs[i]);
                    }
                    Replace(OrderList, tradingState.Orders);
                    Replace(PositionList, tradingState.Positions);
                    _failureShown = false;
                });
            }
            catch (Exception ex)
            {
                var message = "更新量化交易数据失败：" + ex.Message;
                ServiceManager.MainDispatcher.BeginInvoke(VDispatcherPriority.Normal, () =>
                {
                    if (!_failureShown)
                    {
                        _dialogManager?.ShowMessage(message);
                    }
                    _failureShown = true;
                });
            }
            finally
            {
                Interlocked.Exchange(ref _updating, 0);
            }
        }
    }
}
