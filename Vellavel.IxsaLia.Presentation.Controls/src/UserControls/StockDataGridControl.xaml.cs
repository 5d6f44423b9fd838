/*
 * Hosts a stock grid with keyboard, scroll and sort handling, passes IsMasterGrid to the inner
 * grid on load, and numbers the row headers from 1. A sort message on MessageChannel._2 selects
 * and focuses a row through SetFirstRowCellFocus, without scrolling. Held arrow or page keys, and
 * dragging the vertical scroll bar, hide the columns from the third one on and keep them in
 * StockGrid.Tag; key-up or the end of a scroll restores them. Key-up also raises OnContractChanged
 * once if a long press set the view model's IgnoreSelectedChanged flag. Handlers that touch the
 * grid re-run themselves on the dispatcher thread when called from another thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Infrastructure.Extensions;
using Vellavel.IxsaLia.Infrastructure.Utilities;
using Vellavel.IxsaLia.Presentation.Controls.Common;
using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.Base;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls;

/// <summary>
///     Interaction logic for StockDataGridControl.xaml
/// </summary>
public partial class StockDataGridControl : UserControl
{
    /// <summary>
    ///     在多个视图包含同一个StockDataGridControl时初始化一个视图驱动数据推送，
    ///     其它视图仅接受数据，可以简化接口并优化推送任务；
    /// </summary>
    public static readonly DependencyProperty IsMasterGridProperty =
        DependencyProperty.Register("IsMasterGrid", typeof(bool), typeof(StockDataGridControl),
            new PropertyMetadata(true));

    /// <summary>
    ///     在多个视图包含同一个StockDataGridControl时初始化一个视图驱动数据推送，
    ///     其它视图仅接受数据，可以简化接口并优化推送任务；
    /// </summary>
    public bool IsMasterGrid
    {
        get => (bool)GetValue(IsMasterGridProperty);
        set => SetValue(IsMasterGridProperty, value);
    }

    /// <summary>
    /// Filled lazily by GetScrollViewer and reused afterwards; it stays null until the automation
    /// peer yields a viewer.
    /// </summary>
    private ScrollViewer _scrollViewer;

    public StockDataGridControl()
    {
        InitializeComponent();

        // Unsubscribing first prevents a duplicate registration of this handler; the filter lets
        // only MessageChannel._2 messages through.
        EventAggregator.Instance.GetEvent<SortEvent>().Unsubscribe(OnSortEvent);
        EventAggregator.Instance.GetEvent<SortEvent>().Subscribe(OnSortEvent,
            messageType => messageType == MessageChannel._2);

        Loaded -= StockDataGridControl_Loaded;
        Loaded += StockDataGridControl_Loaded;
    }

    private void StockDataGridControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Copied on every Loaded event, with no change callback, so a later change to IsMasterGrid
        // reaches the inner grid only at its next load.
        StockGrid.IsMasterGrid = IsMasterGrid;
    }

    /// <summary>
    /// 排序事件
    /// </summary>
    /// <param name="message"></param>
    private void OnSortEvent(MessageChannel message)
    {
        // When called from another thread, the method re-runs itself synchronously on the
        // dispatcher thread before touching the grid.
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(() => { OnSortEvent(message); });
            return;
        }

        if (_scrollViewer == null)
        {
            GetScrollViewer();
        }

        // The viewer is fetched here but never scrolled. SetFirstRowCellFocus focuses the grid,
        // keeps the current selection or falls back to row 0, and focuses a cell of that row.
        SetFirstRowCellFocus();
    }

    /// <summary>
    ///     数据表格获得焦点(强制，或焦点不在视图类绑定项周围时自动获取焦点)之后，将滚动条置顶并设置首行为聚焦单元格；
    ///     如果存在选中项，则将选中项聚焦，如果此时滚动条存在滚动，且置顶时表格数据已经滚出视口，则将滚动条滚动调整至可见区域
    /// </summary>
    /// <param name="force"></param>
    /// <param name="targetIndex">目标行下标，默认值-1表示使用当前选中行(如果有的话) ，如果大于-1则指定行下标有效</param>
    private void SetFirstRowCellFocus(bool force = true, int targetIndex = -1)
    {
        if (force)
        {
            StockGrid.Focus();
        }

        // 数据为空则设置焦点行为首行，不执行拉取行数据操作
        if (!StockGrid.Items.Any())
        {
            return;
        }

        // 目标行的下标，默认首行
        var resultIndex = 0;

        // 如果没指定目标行下标，则判断选中行是否存在
        if (targetIndex == -1)
        {
            // A valid current selection is kept, otherwise row 0. An explicit targetIndex outside
            // 0..Items.Count-1, such as 5 with 3 items, also falls back to row 0.
            if (StockGrid.SelectedItem != null && StockGrid.SelectedIndex >= 0)
            {
                resultIndex = StockGrid.SelectedIndex;
            }
        }
        else if (StockGrid.Items.Count > targetIndex && targetIndex >= 0)
        {
            resultIndex = targetIndex;
        }

        StockGrid.SelectedIndex = resultIndex;

        var firstRowCell = StockGrid.GetCell(resultIndex);
        // Focus moves only when GetCell returned a cell that is not already focused; otherwise
        // only the selection changes.
        if (firstRowCell != null && !firstRowCell.IsFocused)
        {
            firstRowCell?.Focus();
        }
    }

    /// <summary>
    ///     数据表格滚动处理
    /// </summary>
    private void GetScrollViewer()
    {
        if (_scrollViewer != null)
        {
            return;
        }

        // The Scroll pattern of a DataGridAutomationPeer comes from the peer of the grid's inner
        // ScrollViewer, whose Owner is that viewer; if either type check fails, the cache stays
        // null and a later call tries again.
        if (new DataGridAutomationPeer(StockGrid).GetPattern(PatternInterface.Scroll) is ScrollViewerAutomationPeer
            scrollViewerAutomationPeer && scrollViewerAutomationPeer.Owner is ScrollViewer viewer)
        {
            _scrollViewer = viewer;
        }
    }

    /// <summary>
    /// 多列
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void StockGrid_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        Console.WriteLine(
            $"up: {e.IsDown},{e.IsUp},{e.IsRepeat},{e.KeyStates}");

        // Only vertical navigation keys are handled; others pass through untouched.
        if (e.Key is Key.Down or Key.Up or Key.PageDown or Key.PageUp)
        {
            // The handler re-enters itself on the dispatcher thread with the same arguments before
            // doing any grid work.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => { StockGrid_PreviewKeyDown(sender, e); });
                return;
            }

            // 设置数据表格组件获取焦点，若表格已有焦点，则设置首行焦点；表格获取焦点会触发隐藏视图执行到发送选中新合约代码消息 
            SetFirstRowCellFocus(false);
            
            // A single press ends after the selection moves; only auto-repeat from a held key is
            // treated as a long press.
            if (!e.IsRepeat)
            {
                return;
            }

            if (_scrollViewer == null)
            {
                GetScrollViewer();
            }

            // The flag marks a long press in progress; key-up reads it to decide whether
            // OnContractChanged must be raised.
            if (StockGrid.DataContext is IDataGridViewModel viewModel)
            {
                viewModel.IgnoreSelectedChanged = true;
            }

            HandlerLongPress();
        }
    }

    /// <summary>
    /// 多列
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void StockGrid_PreviewKeyUp(object sender, KeyEventArgs e)
    {
        Console.WriteLine(
            $"up: {e.IsDown},{e.IsUp},{e.IsRepeat},{e.KeyStates}");
        if (e.Key is Key.Down or Key.Up or Key.PageDown or Key.PageUp)
        {
            if (e.IsUp)
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(() => { StockGrid_PreviewKeyUp(sender, e); });
                    return;
                }

                if (StockGrid.DataContext is IDataGridViewModel viewModel)
                {
                    // After a long press, the sender grid's final selection is written back and
                    // OnContractChanged runs once for the row reached.
                    if (viewModel.IgnoreSelectedChanged)
                    {
                        if (sender is NewDataGrid grid)
                        {
                            StockGrid.SelectedIndex = grid.SelectedIndex;
                            viewModel.OnContractChanged();
                        }
                    }
                    
                    // Cleared on every release of a navigation key, whether or not a long press
                    // happened.
                    viewModel.IgnoreSelectedChanged = false;
                }
                
                HandlerOnReleaseLongPress();
            }
        }
    }

    private void StockGrid_OnLoadingRow(object sender, DataGridRowEventArgs e)
    {
        // GetIndex is zero-based, so the row at index 0 shows 1; the header is rewritten each time
        // the grid raises LoadingRow for a row.
        e.Row.Header = e.Row.GetIndex() + 1;
    }

    private void StockGrid_OnScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        Console.WriteLine($"{e.VerticalChange},{e.VerticalOffset}");
    }

    private void StockGrid_OnScroll(object sender, ScrollEventArgs e)
    {
        // Events from a horizontal scroll bar are ignored, so only vertical scrolling hides
        // columns.
        if (e.OriginalSource is System.Windows.Controls.Primitives.ScrollBar scrollBar &&
            scrollBar.Orientation == Orientation.Horizontal)
        {
            return;
        }

        Console.Write($"{e.ScrollEventType}");

        // The end of a scroll restores the columns; every other vertical scroll event type hides
        // them.
        if (e.ScrollEventType == ScrollEventType.EndScroll)
        {
            HandlerOnReleaseLongPress();
        }
        else
        {
            HandlerLongPress();
        }
    }

    private void HandlerLongPress()
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(HandlerLongPress);
            return;
        }

        var list = new List<DataGridColumn>();

        // Columns 0 and 1 always stay visible. With 6 visible columns, columns 2 to 5 become
        // Hidden, which keeps their layout space, and the list holds 4 entries.
        for (var i = 2; i < StockGrid.Columns.Count; i++)
        {
            var column = StockGrid.Columns[i];
            if (column.Visibility == Visibility.Visible)
            {
                column.Visibility = Visibility.Hidden;
                list.Add(column);
            }
        }

        // Only the first call of a long press stores its list; later calls find the columns
        // already hidden, and their empty lists are dropped.
        if (StockGrid.Tag == null)
        {
            StockGrid.Tag = list;
        }
    }

    private void HandlerOnReleaseLongPress()
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(HandlerOnReleaseLongPress);
            return;
        }

        // Without a stored list, as on a key-up with no long press before it, there is nothing to
        // restore.
        if (StockGrid.Tag is not List<DataGridColumn> list)
        {
            return;
        }

        foreach (var item in list)
        {
            item.Visibility = Visibility.Visible;
        }

        // Clearing Tag lets the next long press store a fresh list.
        StockGrid.Tag = null;
    }
}
