/*
 * Adds keyboard, scroll and sort handling around BlockDataGrid. On first load it records every
 * column from index 3 on; these are hidden while a navigation key is held or the vertical
 * scrollbar moves, and shown again on key release or end of scroll. It subscribes to SortEvent for
 * the current channel and, after each sort, scrolls to the top and refocuses the selected row. A
 * held key makes the view model ignore selection changes until release, when one contract change
 * is raised.
 */
using Vellavel.IxsaLia.Infrastructure.Events.Base;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Extensions;
using Vellavel.IxsaLia.Infrastructure.Utilities;
using Vellavel.IxsaLia.Presentation.Controls.Common;
using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.Base;
using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.StockGridModules;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls
{
    /// <summary>
    /// SubBlockDataGridControl.xaml 的交互逻辑
    /// </summary>
    public partial class SubBlockDataGridControl : UserControl
    {
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// The first DataContext that casts to BlockDataGridViewModel is cached and kept even if
        /// DataContext later changes; while the cast yields null it is retried on every read.
        /// </summary>
        public BlockDataGridViewModel ViewModel => _viewModel ?? (_viewModel = this.DataContext as BlockDataGridViewModel);
        private BlockDataGridViewModel _viewModel;
        //需要在纵向滚动时隐藏的列
        private readonly List<DataGridColumn> _needDynamicOperateColumn = new List<DataGridColumn>();

        public SubBlockDataGridControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }
        /// <summary>
        /// Set on the first Loaded; later Loaded events only restore focus.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// 当前控件完成加载之后的操作
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            //先加入loaded标识位，主要是为了预防tab切换的会导致在刚load时重新加载
            if (loaded)
            {
                SetFirstRowCellFocus();
                return;
            }

            loaded = true;

            // Columns 0 to 2 stay visible; with 8 columns, indices 3 to 7 (five columns) become
            // the hideable set. This runs once, so columns added later are not included.
            if (BlockDataGrid.Columns.Count > 3)
            {
                for (int i = 3; i < BlockDataGrid.Columns.Count; i++)
                {
                    var columnDescriptor = BlockDataGrid.Columns[i];
                    _needDynamicOperateColumn.Add(columnDescriptor);
                }
            }
            EventAggregator.Instance.GetEvent<SortEvent>().Unsubscribe(OnSortEvent);

            // The filter passes only messages whose channel equals MessageChannel.Current.
            EventAggregator.Instance.GetEvent<SortEvent>().Subscribe(OnSortEvent,
                messageType => messageType == MessageChannel.Current);
        }

        private  void OnSortEvent(MessageChannel message)
        {
            // Marshals onto the control's dispatcher at Loaded priority, below Render, so
            // scrolling and focus run after pending layout of the sorted rows.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                if (_scrollViewer == null)
                {
                    GetScrollViewer();
                }

                _scrollViewer?.ScrollToVerticalOffset(0);
                SetFirstRowCellFocus();
            }));
          
        }

        private void GetScrollViewer()
        {
            if (_scrollViewer == null)
            {
                // The ScrollViewer is reached through the grid's automation peer: the Scroll
                // pattern yields a ScrollViewerAutomationPeer whose Owner is the viewer. If either
                // step fails the field stays null and the next sort tries again.
                var blockDataGridAutomationPeer =
                    new DataGridAutomationPeer(BlockDataGrid).GetPattern(PatternInterface.Scroll) as
                        ScrollViewerAutomationPeer;

                if (blockDataGridAutomationPeer == null)
                {
                    return;
                }

                var scrollViewer = blockDataGridAutomationPeer.Owner as ScrollViewer;

                if (scrollViewer == null)
                {
                    return;
                }

                _scrollViewer = scrollViewer;
            }
        }

        /// <summary>
        /// Selects and focuses column 0 of a row. With targetIndex -1 the current selection is
        /// kept, or row 0 if none; an explicit targetIndex is used only when in range, so 12 on a
        /// 10-row grid falls back to row 0. force=false skips focusing the grid itself.
        /// </summary>
        private void SetFirstRowCellFocus(bool force = true,int targetIndex = -1)
        {
            if (force)
            {
                BlockDataGrid.Focus();
            }
            if (!BlockDataGrid.Items.Any())
            {
                return;
            }

            int index = 0;
            //当前selectedItem
            if (targetIndex == -1)
            {
                if (BlockDataGrid.SelectedItem != null && BlockDataGrid.SelectedIndex >= 0)
                {
                    index = BlockDataGrid.SelectedIndex;
                }
            }
            else
            {
                if (BlockDataGrid.Items.Count > targetIndex && targetIndex >= 0)
                {
                    index = targetIndex;
                }

            }
            
            
            BlockDataGrid.SelectedIndex = index;
            var cell = DataGridPlus.GetCell(BlockDataGrid, index, 0);
           
            // When no cell comes back, only the selection changes.
            if (cell != null && !cell.IsFocused)
            {
              
                cell?.Focus();
            }
          
        }

        private void DataGrid_OnSorting(object sender, DataGridSortingEventArgs e)
        {
            // Marking it handled stops the DataGrid's own sort; only the arrow flips. Null or
            // Ascending becomes Descending, so a column's first click shows descending.
            e.Handled = true;
            switch (e.Column.SortDirection)
            {
                case null:
                case ListSortDirection.Ascending:
                    e.Column.SortDirection = ListSortDirection.Descending;
                    break;
                case ListSortDirection.Descending:
                    e.Column.SortDirection = ListSortDirection.Ascending;
                    break;
            }
        }

        private void StockGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Next and Prior are PageDown and PageUp.
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Next || e.Key == Key.Prior )
            {
                // Every press keeps the selected row's first cell focused without pulling focus to
                // the grid.
                SetFirstRowCellFocus(false);
                // A single press stops here; only auto-repeat from a held key flags the view model
                // and hides the extra columns.
                if (!e.IsRepeat)
                {
                    return;
                }

                var viewModel = BlockDataGrid.DataContext as BlockDataGridViewModel;
                if (viewModel != null)
                {
                    viewModel.IgnoreSelectedChanged = true;
                }
                HandlerLongPress();
            }
          
           
           
        }

        private void StockGrid_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Next || e.Key == Key.Prior)
            {
                if (e.IsUp)
                {
                    if (BlockDataGrid.DataContext is IDataGridViewModel item)
                    {
                        // If selection changes were ignored during the hold, the grid's final
                        // index is copied back and OnContractChanged is called once for the row
                        // the user stopped on.
                        if(item.IgnoreSelectedChanged)
                        {
                            if (sender is NewDataGrid grid)
                            {
                                BlockDataGrid.SelectedIndex = grid.SelectedIndex;
                                item.OnContractChanged();
                            }
                        }

                        // Cleared on every navigation key-up, whether or not it was set.
                        item.IgnoreSelectedChanged = false;

                    }
                    HandlerOnReleaseLongPress();

                }
            }
        }

        private void StockGrid_OnScroll(object sender, ScrollEventArgs e)
        {
            // Horizontal scrolling never hides columns.
            if (e.OriginalSource is ScrollBar scrollbar && scrollbar.Orientation == Orientation.Horizontal)
            {
                return;
            }

            // EndScroll restores the columns; every other scroll event, such as a thumb drag step,
            // hides them.
            if (e.ScrollEventType == ScrollEventType.EndScroll)
            {
             
                HandlerOnReleaseLongPress();
                return;
            }
            HandlerLongPress();
        }

        private void HandlerLongPress()
        {
            foreach (var column in _needDynamicOperateColumn)
            {
                column.Visibility = Visibility.Hidden;
            }
        }

        private void HandlerOnReleaseLongPress()
        {
            foreach (var column in _needDynamicOperateColumn)
            {
                column.Visibility = Visibility.Visible;
            }
        }
    }
}
