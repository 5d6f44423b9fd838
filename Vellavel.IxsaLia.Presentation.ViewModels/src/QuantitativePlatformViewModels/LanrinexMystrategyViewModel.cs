using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.QuantitativePlatform;
using Vellavel.IxsaLia.Infrastructure.Plugins;
using Vellavel.IxsaLia.Presentation.ViewModels.Common.Dialog;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;

namespace Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels
{
    /// <summary>
    /// 我的策略：加载用户的策略，并把同步策略（“已加入▶同步策略◀”）按“品种+周期”同步到对应的策略上。
    /// </summary>
    public class LanrinexMystrategyViewModel : ObservableViewModel
    {
        private readonly IStrategyDataService _dataService;
        private readonly IDialogManager _dialogManager;
        private readonly DelegateCommand _refreshCommand;
        private bool _isLoading;
        private bool _isEmpty;
        private MyStrategyItem _selectedStrategy;
        /// <summary>
        /// The clipboard JSON last synced in full; the view offers it again on every Loaded.
        /// </summary>
        private string _lastClipboardJson;

        /// <param name="dataService">may be null: nothing loads</param>
        /// <param name="dialogManager">may be null: messages are dropped</param>
        public LanrinexMystrategyViewModel(IStrategyDataService dataService, IDialogManager dialogManager)
        {
            _dataService = dataService;
            _dialogManager = dialogManager;
            _refreshCommand = new DelegateCommand(() => _ = LoadAsync(), () => _dataService != null && !_isLoading);
        }

        /// <summary>
        /// 我的策略（表格的行）。
        /// </summary>
        public ObservableCollection<MyStrategyItem> Strategies { get; } = new ObservableCollection<MyStrategyItem>();

        public MyStrategyItem SelectedStrategy
        {
            get { return _selectedStrategy; }
            set { SetProperty(ref _selectedStrategy, value); }
        }

        /// <summary>
        /// 加载后列表为空（显示“暂无策略”）。
        /// </summary>
        public bool IsEmpty
        {
            get { return _isEmpty; }
            private set { SetProperty(ref _isEmpty, value); }
        }

        /// <summary>
        /// 视图记下已加载过一次。
        /// </summary>
        public bool IsDataLoaded { get; set; }

        /// <summary>
        /// 加载我的策略；无数据服务或正在加载时不可执行。
        /// </summary>
        public ICommand RefreshCommand
        {
            get { return _refreshCommand; }
        }

        /// <summary>
        /// Parses the sync JSON and, in its order, writes each entry's parameters to my strategy of the same
        /// 品种 and 周期 (exact match). The first entry without a match or refused by the server stops the
        /// sync and is reported; the selection stays on the last strategy synced. fromStrategyFill is false
        /// for a line taken from the clipboard, which is not synced again once it was synced in full.
        /// </summary>
        public async Task<bool> TrySyncStrategyJson(string json, bool fromStrategyFill)
        {
            SyncStrategyJsonModel model;
            if (!SyncStrategyFillManager.TryParseSyncJson(json, out model))
            {
                _dialogManager?.ShowMessage("同步策略的内容无法识别");
                return false;
            }
            if (_dataService == null || (!fromStrategyFill && json == _lastClipboardJson))
            {
                return false;
            }

            string failure = null;
            long? lastSyncedId = null;
            try
            {
                var mine = await _dataService.GetMyStrategiesAsync();
                foreach (var entry in model.Strategies)
                {
                    var match = mine.FirstOrDefault(s => s.Symbol == entry.Symbol && s.Period == entry.Period);
                    if (match == null)
                    {
                        failure = string.Format("没有品种为 {0}、周期为 {1} 的策略，同步停止", entry.Symbol, entry.Period);
                        break;
                    }
                    await _dataService.SyncStrategyAsync(match.Id, entry.Parameters);
                    lastSyncedId = match.Id;
                }
            }
            catch (Exception ex)
            {
                failure = "同步策略失败：" + ex.Message;
            }

            await LoadAsync();
            if (lastSyncedId != null)
            {
                SelectedStrategy = Strategies.FirstOrDefault(s => s.Id == lastSyncedId);
            }
            if (failure != null)
            {
                _dialogManager?.ShowMessage(failure);
                return false;
            }
            if (!fromStrategyFill)
            {
                _lastClipboardJson = json;
            }
            _dialogManager?.ShowMessage(string.Format("已同步 {0} 个策略", model.Strategies.Count));
            return true;
        }

        private async Task LoadAsync()
        {
            _isLoading = true;
            _refreshCommand.RaiseCanExecuteChanged();
            try
            {
                Replace(Strategies, await _dataService.GetMyStrategiesAsync());
                IsEmpty = Strategies.Count == 0;
            }
            catch (Exception ex)
            {
                _dialogManager?.ShowMessage("加载我的策略失败：" + ex.Message);
            }
            finally
            {
                _isLoading = false;
                _refreshCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
