/*
 * Code-behind for a WPF stock timing view that takes its view model from the service locator and
 * handles the events that need direct control access. A view-model event is marshalled to the UI
 * thread and opens a modal backtest dialog hosting StrategyBacktestingView, whose close and save
 * commands are wired here. The begin and end date pickers are kept strictly ordered, with the
 * _timeRangeChanging flag guarding against re-entry. Search-box submissions and edits either pass
 * the chosen stock to the view model or clear a stale selection, and wheel events on both panels
 * scroll their ScrollViewer by hand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CommonServiceLocator;

using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Infrastructure.Models;
using Vellavel.IxsaLia.Presentation.Controls.Extensions;
using Vellavel.IxsaLia.Presentation.Controls.Primitives;
using Vellavel.IxsaLia.Presentation.ViewModels.Common;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;

using Prism.Commands;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    /// <summary>
    /// StockQuantitativeTimingView.xaml 的交互逻辑
    /// </summary>
    public partial class StockQuantitativeTimingView
    {
        /// <summary>
        /// Resolved once in the constructor and also passed explicitly to OpenBacktestWindow, which
        /// reads the compare index from it and runs its save command.
        /// </summary>
        private StockQuantitativeTimingViewModel _viewModel;

        /// <summary>
        /// 折线图开始日期，结束日期变化时，（避免开始日期大于等于结束日期时候产生循环变化）锁定
        /// </summary>
        private bool _timeRangeChanging = false;

        public StockQuantitativeTimingView()
        {
            InitializeComponent();
            // 获取ViewModel
            _viewModel = ServiceLocator.Current.TryResolve<StockQuantitativeTimingViewModel>();
            // Binding and the DataContext type checks in the search handlers both depend on this
            // assignment.
            DataContext = _viewModel;
            // Both pickers share the same earliest display date, so neither calendar shows months
            // before it.
            BeginDatePicker.DisplayDateStart = new DateTime(2018, 1, 1);
            EndDatePicker.DisplayDateStart = new DateTime(2018, 1, 1);

            // 订阅ViewModel的OpenBacktestWindow事件
            this.SubscribeViewModelEvent<BacktestViewEventArgs>(args =>
            {
                // 确保在UI线程执行
                this.Dispatcher.Invoke(() => OpenBacktestWindow(args, _viewModel));
            });
        }

        /// <summary>
        /// 打开回测分析窗口
        /// </summary>
        /// <param name="args">回测视图事件参数</param>
        /// <param name="viewModel">视图模型</param>
        private void OpenBacktestWindow(BacktestViewEventArgs args, StockQuantitativeTimingViewModel viewModel)
        {
            // 检查参数有效性
            if (args == null || string.IsNullOrEmpty(args.SignCode))
            {
                // Without a sign code there is nothing to backtest, so no dialog is created.
                return;
            }
            // 创建弹窗ViewModel
            var popWinViewModel = new PopWinViewModel
            {
                WinTitle = "回测分析"
            };

            // 创建弹窗
            var win = UserCommon.CreatePopWindow(popWinViewModel,
                null,
                true,
                Application.Current.MainWindow,
                ResizeMode.NoResize,
                false);

            // 创建策略详情视图（确认模式，含保存按钮）
            var strategyBacktestingView = new StrategyBacktestingView
            {
                SignCode = args.SignCode,
                StrategyType = args.StrategyType,
                BenchmarkName = viewModel.SelectedCompareIndex?.Name ?? "沪深300",
                IsSaveButtonVisible = true
            };

            // The benchmark falls back to a fixed name when the view model has no compare index
            // selected.
            win.Content = strategyBacktestingView;

            // 设置关闭命令
            strategyBacktestingView.CloseWindowCommand = new DelegateCommand(() =>
            {
                win.DialogResult = false;
                win.Close();
            });
            // 设置保存并关闭命令（保存成功后关闭窗口并刷新保存列表）
            strategyBacktestingView.SaveStrategyCommand = new DelegateCommand(() =>
            {
                // On save the dialog is closed first, and only then is the view model told to
                // refresh its saved strategy list.
                win.DialogResult = true;
                win.Close();
                viewModel.OnStrategySavedCommand.Execute(null);
            });

            // ShowDialog blocks here until one of the two commands above closes the window.
            win.ShowDialog();
        }

        /// <summary>
        /// Keeps begin strictly before end by moving whichever picker the user did not touch. For
        /// example, with end on the 5th, picking the 10th as begin moves end to the 11th, while
        /// picking the 3rd as end moves begin to the 2nd.
        /// </summary>
        private void TimeOnChanged(object sender, SelectionChangedEventArgs e)
        {
            // 如果正在调整日期，忽略本次事件
            if (_timeRangeChanging)
            {
                // Setting SelectedDate below raises this handler again, and that nested call exits
                // here instead of adjusting the dates a second time.
                return;
            }

            // 获取触发事件的控件
            if (sender is DatePicker datePicker && !datePicker.SelectedDate.HasValue)
            {
                // A picker that was just cleared triggers no adjustment.
                return;
            }

            var beginDatePicker = BeginDatePicker;
            var endDatePicker = EndDatePicker;
            var beginDate = beginDatePicker.SelectedDate;
            var endDate = endDatePicker.SelectedDate;

            // Both dates are needed for a comparison, so a half-filled range is left as it is.
            if (!beginDate.HasValue || !endDate.HasValue)
            {
                return;
            }

            // 如果开始日期大于等于结束日期，进行相应的调整
            if (beginDate >= endDate)
            {
                // The flag is set before either assignment, and the finally block resets it even
                // if a setter throws, so later user changes are not ignored.
                _timeRangeChanging = true;
                try
                {
                    // 如果是开始日期控件触发的变化，调整结束日期为开始日期后一天
                    if (sender == beginDatePicker)
                    {
                        endDatePicker.SelectedDate = beginDate.Value.AddDays(1);
                        endDate = endDatePicker.SelectedDate;
                    }
                    // 否则调整开始日期为结束日期前一天
                    else
                    {
                        beginDatePicker.SelectedDate = endDate.Value.AddDays(-1);
                        beginDate = beginDatePicker.SelectedDate;
                    }
                }
                finally
                {
                    _timeRangeChanging = false;
                }
            }
        }

        /// <summary>
        /// 处理搜索框回车事件（选择建议后提交）
        /// </summary>
        private void AutoSuggestBoxOnQuerySubmitted(object sender,
            AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            // 获取选中的建议项
            if (!(timingSearchBox.SelectedSuggest is SearchElfItem suggestion))
            {
                // Only a chosen suggestion is submitted, and free text alone does nothing.
                return;
            }
            
            // 执行搜索命令
            if (DataContext is StockQuantitativeTimingViewModel viewModel)
            {
                viewModel.OnStockSelected(suggestion.Content);
            }
        }

        #region 左右面板鼠标滚轮事件

        /// <summary>
        /// 处理左侧面板鼠标滚轮事件
        /// </summary>
        private void OnLeftPanelPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Both panels share one scrolling routine, and the sender must be the ScrollViewer
            // itself or the call does nothing.
            HandleScrollViewerMouseWheel(sender as ScrollViewer, e);
        }

        /// <summary>
        /// 处理右侧面板鼠标滚轮事件（指标页面、动态验证页面）
        /// </summary>
        private void OnRightPanelPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            HandleScrollViewerMouseWheel(sender as ScrollViewer, e);
        }

        /// <summary>
        /// 处理ScrollViewer的滚轮事件
        /// </summary>
        /// <param name="scrollViewer">目标ScrollViewer</param>
        /// <param name="e">滚轮事件参数</param>
        private void HandleScrollViewerMouseWheel(ScrollViewer scrollViewer, MouseWheelEventArgs e)
        {
            // A wheel delta is subtracted, so scrolling up (positive delta) moves content toward
            // the top. For example, an offset of 50 with a delta of 120 gives -70, which is
            // clamped to 0.
            if (scrollViewer == null)
            {
                return;
            }

            // 根据滚轮增量计算新位置
            var newOffset = scrollViewer.VerticalOffset - e.Delta;

            // 边界处理
            if (newOffset < 0)
            {
                newOffset = 0;
            }
            else if (newOffset > scrollViewer.ScrollableHeight)
            {
                newOffset = scrollViewer.ScrollableHeight;
            }

            scrollViewer.ScrollToVerticalOffset(newOffset);
            // Marking the event handled keeps nested controls from also acting on the wheel notch,
            // so only this offset change applies.
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// 处理搜索框文本变化事件
        /// 当用户通过键盘编辑修改文本时，清空已选中的股票，确保必须通过选择或回车打开目标页面
        /// </summary>
        private void AutoSuggestBox_OnTextChanged(object sender, AutoSuggestBoxTextChangedArgs e)
        {
            // 获取当前绑定的ViewModel
            if (!(DataContext is StockQuantitativeTimingViewModel viewModel))
            {
                return;
            }

            // 若输入为空，清空已选股票，阻止通过编辑删除文本后使用自动保存的选择打开目标页面
            var text = e.Text;
            // Clearing the text also clears the selection, so a previously chosen stock cannot be
            // reused after its text was deleted.
            if (string.IsNullOrWhiteSpace(text))
            {
                viewModel.SelectedStock = null;
                return;
            }

            // 如果已选股票且输入文本与证券代码或名称不匹配，清空选中（防止残留 SelectedSuggest）
            if (viewModel.SelectedStock != null)
            {
                var selectedSymbol = viewModel.SelectedStock.Symbol;
                var selectedName = viewModel.SelectedStock.ContractName;
                // The combined form mirrors how a suggestion may be displayed. With symbol ABC and
                // name Foo it is "ABC Foo", and a missing name leaves just "ABC".
                var selectedDisplay = string.IsNullOrEmpty(selectedName) ? selectedSymbol : $"{selectedSymbol} {selectedName}";
                // The comparison ignores case, so "abc foo" still matches, but a partial edit such
                // as "AB" matches none of the three forms.
                var isMatched = string.Equals(text, selectedSymbol, StringComparison.OrdinalIgnoreCase)
                             || string.Equals(text, selectedName, StringComparison.OrdinalIgnoreCase)
                             || string.Equals(text, selectedDisplay, StringComparison.OrdinalIgnoreCase);
                if (!isMatched)
                {
                    // Any mismatch drops the selection, so the user must pick or submit again.
                    viewModel.SelectedStock = null;
                }
            }
        }
    }
}
