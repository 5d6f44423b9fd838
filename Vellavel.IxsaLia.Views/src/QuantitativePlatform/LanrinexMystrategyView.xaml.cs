/*
 * Code-behind for the strategy list: the constructor resolves the strategy data service and the
 * dialog manager through the service locator, builds the view model from them and makes it the
 * DataContext. When the view loads, it runs the view model's refresh command once, then checks the
 * clipboard for sync-prefixed strategy text and hands the remaining JSON to the view model's sync
 * method.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Infrastructure.Extensions;
using Vellavel.IxsaLia.Infrastructure.Plugins;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;
using Vellavel.IxsaLia.Presentation.ViewModels.Common.Dialog;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    public partial class LanrinexMystrategyView : UserControl
    {
        /// <summary>
        /// Set once in the constructor; the Loaded handler reads DataContext instead, so it acts on
        /// whatever DataContext holds at that moment.
        /// </summary>
        private LanrinexMystrategyViewModel _viewModel;

        public LanrinexMystrategyView()
        {
            InitializeComponent();
            
            var strategyDataService = ServiceLocator.Current.TryGetInstance<IStrategyDataService>();
            var dialogManager = ServiceLocator.Current.TryGetInstance<IDialogManager>();
            // The view model receives both services as resolved, which may be null if
            // TryGetInstance found no registration.
            _viewModel = new LanrinexMystrategyViewModel(strategyDataService, dialogManager);
            this.DataContext = _viewModel;

            // 视图加载完成后执行初始化查询
            this.Loaded += LanrinexMystrategyView_Loaded;
        }

        /// <summary>
        /// WPF can raise Loaded more than once, for example when the control is put back into the
        /// visual tree. The IsDataLoaded flag limits the refresh to one run per view model, but the
        /// clipboard check repeats on every Loaded.
        /// </summary>
        private void LanrinexMystrategyView_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as LanrinexMystrategyViewModel;
            if (viewModel != null)
            {
                if (!viewModel.IsDataLoaded && viewModel.RefreshCommand != null && viewModel.RefreshCommand.CanExecute(null))
                {
                    viewModel.RefreshCommand.Execute(null);
                    // Set as soon as Execute returns, so a later Loaded will not refresh again
                    // even if that refresh failed.
                    viewModel.IsDataLoaded = true;
                }

                // 优先链路：若剪贴板里是“已加入▶同步策略◀”整行内容，则作为固定序列处理并跳转到我的策略
                TryNavigateByClipboardSyncStrategy(viewModel);
            }
        }

        private void TryNavigateByClipboardSyncStrategy(LanrinexMystrategyViewModel vm)
        {
            // Clipboard calls can throw when another process holds the clipboard; the catch only
            // logs, so a failed check never breaks loading.
            try
            {
                if (!Clipboard.ContainsText()) return;
                var text = Clipboard.GetText();
                if (string.IsNullOrWhiteSpace(text)) return;

                string json;
                // Text without the sync prefix leaves the view model untouched; otherwise json
                // receives what follows the prefix.
                if (!SyncStrategyFillManager.TryStripSyncPrefix(text, out json)) return;
                if (string.IsNullOrWhiteSpace(json)) return;

                // 这里跳转过来：直接走同步逻辑，严格匹配“品种+周期”；最后一项若未同步成功则停留。
                vm.TrySyncStrategyJson(json, fromStrategyFill: false);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("[LanrinexMystrategyView] 检测剪贴板同步策略失败: " + ex.Message);
            }
        }

        // DataGrid行号绑定
        private void StrategyDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // 设置行号为当前行的索引+1
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
