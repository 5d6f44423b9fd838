/*
 * Keeps a stock grid navigable by keyboard, scrolling and sort messages, and removes several count
 * columns unless the data context is an IndexViewModel. A sort message on MessageChannel._2
 * scrolls the grid to the top, then SetFirstRowCellFocus selects and focuses a row. Arrow and page
 * keys go through SetFirstRowCellFocus too. When such a key auto-repeats, the view model's
 * IgnoreSelectedChanged flag is set and HandlerLongPress hides the columns from the third one on;
 * key-up then raises OnContractChanged once and restores them. The hidden columns are kept in
 * StockGrid.Tag between the two handlers, and dragging the vertical scroll bar uses the same hide
 * and restore pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Vellavel.IxsaLia.Infrastructure.Controls;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Infrastructure.Extensions;
using Vellavel.IxsaLia.Infrastructure.Utilities;
using Vellavel.IxsaLia.Presentation.Controls.Common;
using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.Base;
using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.CenterTabs;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls;

/// <summary>
///     Interaction logic for RepurchaseDataGridControl.xaml
/// </summary>
public partial class RepurchaseDataGridControl : UserControl
{
    /// <summary>
    /// Filled by GetScrollViewer on first need and reused afterwards; it stays null while no viewer
    /// can be found, so every caller checks it and retries.
    /// </summary>
    private ScrollViewer _scrollViewer;
    /// <summary>
    /// Makes the column pruning run only on the first Loaded event, because WPF raises Loaded again
    /// whenever the control is re-added to the visual tree.
    /// </summary>
    private bool loaded;

    public RepurchaseDataGridControl()
    {
        InitializeComponent();

        // Removing the handler before adding it keeps it from being registered twice; the filter
        // lets only MessageChannel._2 messages through.
        EventAggregator.Instance.GetEvent<SortEvent>().Unsubscribe(OnSortEvent);
        EventAggregator.Instance.GetEvent<SortEvent>().Subscribe(OnSortEvent,
            messageType => messageType == MessageChannel._2);

        Loaded -= RepurchaseDataGridControl_Loaded;
        Loaded += RepurchaseDataGridControl_Loaded;
    }

    private void RepurchaseDataGridControl_Loaded(object sender, RoutedEventArgs e)
    {
        if (loaded)
        {
            return;
        }

        loaded = true;

        // Grids bound to an IndexViewModel keep every column. Since the loaded flag is already
        // set, this choice is made once, from whatever DataContext is present at the first load.
        if (DataContext is IndexViewModel)
        {
            return;
        }

        // Both loops walk a ToList snapshot, so removing from StockGrid.Columns never alters the
        // list being iterated.
        var columns = StockGrid.Columns.Where(x => x is DataGridTextProxyColumn).ToList();

        for (var i = columns.Count() - 1; i >= 0; i--)
        {
            if (columns[i] is DataGridTextProxyColumn column)
            {
                var binding = column.DataBinding;
                // Only proxy columns whose DataBinding path is exactly one of these three names
                // are removed; the string comparison is case-sensitive.
                if (binding.Path.Path == "UpCount")
                {
                    StockGrid.Columns.Remove(column);
                }

                if (binding.Path.Path == "MidCount")
                {
                    StockGrid.Columns.Remove(column);
                }

                if (binding.Path.Path == "DownCount")
                {
                    StockGrid.Columns.Remove(column);
                }
            }
        }

        // Plain text columns are matched on their Binding path instead; a column whose Binding is
        // not a Binding, or has no Path, is kept.
        var textColumns = StockGrid.Columns.Where(x => x is DataGridTextColumn).ToList();

        for (var i = textColumns.Count() - 1; i >= 0; i--)
        {
            if (textColumns[i] is DataGridTextColumn column)
            {
                if (column.Binding is Binding binding)
                {
                    if (binding.Path is {} name)
                    {
                        switch (name.Path)
                        {
                            case "Stockrankcount":
                                StockGrid.Columns.Remove(column);
                                break;
                            case "Uplimitcount":
                                StockGrid.Columns.Remove(column);
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    ///     数据表格获得焦点(强制，或焦点不在视图类绑定项周围时自动获取焦点)之后，将滚动条置顶并设置首行为聚焦单元格；
    ///     如果存在选中项，则将选中项聚焦，如果此时滚动条存在滚动，且置顶时表格数据已经滚出视口，则将滚动条滚动调整至可见区域
    /// </summary>
    /// <param name="force"></param>
    /// <param name="targetIndex">目标行下标，默认值-1表示使用当前选中行(如果有的话) ，如果大于-1则指定行下标有效</param>
    private void SetFirstRowCellFocus(bool force = true, int targetIndex = -1)
    {
        // Without force the grid itself is not focused, so the key handlers only move the
        // selection and the cell focus.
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
            // A selected item with a valid index is kept; with nothing selected the index stays at
            // row 0.
            if (StockGrid.SelectedItem != null && StockGrid.SelectedIndex >= 0)
            {
                resultIndex = StockGrid.SelectedIndex;
            }
        }
        else if (StockGrid.Items.Count > targetIndex && targetIndex >= 0)
        {
            // An explicit target outside 0..Items.Count-1 falls back to row 0: with 10 items, a
            // targetIndex of 12 fails the range test and row 0 is selected.
            resultIndex = targetIndex;
        }

        // The selection is moved first; GetCell then looks up a cell of that same row, so the
        // selection and the focused cell agree.
        StockGrid.SelectedIndex = resultIndex;

        var firstRowCell = StockGrid.GetCell(resultIndex);
        // Focus moves only when a cell came back and does not already hold focus; otherwise only
        // the selection changes.
        if (firstRowCell != null && !firstRowCell.IsFocused)
        {
            firstRowCell?.Focus();
        }
    }

    private void OnSortEvent(MessageChannel message)
    {
        // If the viewer still cannot be found, the null-conditional call below skips the scroll,
        // but the row is still selected and focused.
        if (_scrollViewer == null)
        {
            GetScrollViewer();
        }

        // 回到页面顶部，即置顶
        _scrollViewer?.ScrollToVerticalOffset(0);
        SetFirstRowCellFocus();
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

        // The Scroll pattern of a DataGridAutomationPeer is supplied by the peer of the grid's
        // inner ScrollViewer, whose Owner is that viewer; if either type check fails, the cache
        // stays null.
        if (new DataGridAutomationPeer(StockGrid).GetPattern(PatternInterface.Scroll) is ScrollViewerAutomationPeer
            scrollViewerAutomationPeer && scrollViewerAutomationPeer.Owner is ScrollViewer viewer)
        {
            _scrollViewer = viewer;
        }
    }

    private void StockGrid_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        Console.WriteLine(
            $"up: {e.IsDown},{e.IsUp},{e.IsRepeat},{e.KeyStates}");
        // Only vertical navigation keys are handled; every other key passes through untouched.
        if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.PageDown
            || e.Key == Key.PageUp)
        {
            // 设置数据表格组件获取焦点，若表格已有焦点，则设置首行焦点；表格获取焦点会触发隐藏视图执行到发送选中新合约代码消息 
            SetFirstRowCellFocus(false);
            // A single press ends after moving the selection; only auto-repeat from a held key
            // counts as a long press.
            if (!e.IsRepeat)
            {
                return;
            }

            if (_scrollViewer == null)
            {
                GetScrollViewer();
            }

            // The flag marks a long press in progress; key-up reads it to decide whether
            // OnContractChanged must be raised for the row reached.
            if (StockGrid.DataContext is IDataGridViewModel viewModel)
            {
                viewModel.IgnoreSelectedChanged = true;
            }
            
            HandlerLongPress();
        }
    }

    private void StockGrid_PreviewKeyUp(object sender, KeyEventArgs e)
    {
        Console.WriteLine(
            $"up: {e.IsDown},{e.IsUp},{e.IsRepeat},{e.KeyStates}");
        if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.PageDown
            || e.Key == Key.PageUp)
        {
            if (e.IsUp)
            {
                if (StockGrid.DataContext is IDataGridViewModel viewModel)
                {
                    // After a long press, the sender grid's final selection is written back and
                    // OnContractChanged runs once for it.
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
    
    
    #region 多列显示

    /// <summary>   长按    </summary>
    private void HandlerLongPress()
    {
        // Columns 0 and 1 are never touched; from index 2 on, each visible column is hidden and
        // recorded. With 8 visible columns, columns 2 to 7 are hidden and the list holds 6
        // entries. Hidden keeps each column's layout space, unlike Collapsed.
        var list = new List<DataGridColumn>();
        
        for (var i = 2; i < StockGrid.Columns.Count; i++)
        {
            var column = StockGrid.Columns[i];
            if (column.Visibility == Visibility.Visible)
            {
                column.Visibility = Visibility.Hidden;
                list.Add(column);
            }
        }

        // Only the first call of a long press stores its list. Repeated calls find those columns
        // already hidden, build empty lists that are dropped, and leave the first list in Tag for
        // restoring.
        if (StockGrid.Tag == null)
        {
            StockGrid.Tag = list;
        }
    }

    /// <summary>   长按释放  </summary>
    private void HandlerOnReleaseLongPress()
    {
        // With no stored list, such as a key-up without a preceding long press, there is nothing
        // to restore.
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

    #endregion

    private void StockGrid_OnLoadingRow(object sender, DataGridRowEventArgs e)
    {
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

        // 拖拽结束重置
        if (e.ScrollEventType == ScrollEventType.EndScroll)
        {
            HandlerOnReleaseLongPress();
        }
        else
        {
            // Every other vertical scroll event type, such as thumb tracking or line steps, hides
            // columns; the Tag check in HandlerLongPress keeps repeated calls from replacing the
            // stored list.
            HandlerLongPress();
        }
    }
}
