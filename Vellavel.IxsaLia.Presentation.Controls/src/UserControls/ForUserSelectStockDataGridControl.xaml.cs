/*
 * Keeps StockGrid's selected row and cell focus in step with keyboard use, loading and sorting. It
 * restores the selected row and scroll offset saved on Unloaded, and jumps to the top after a
 * MarketQuote sort event. While an arrow or page key is held, every column after the third is
 * hidden and the view model's IgnoreSelectedChanged flag is set; key-up shows the columns again
 * and may report the final row through OnContractChanged. Drag handlers move a row through the
 * view model only when no column is sorted, then refocus the row and renumber the headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Vellavel.IxsaLia.Infrastructure.Events.Base;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Infrastructure.Extensions;
using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.Base;
using System.Windows.Media;
using Vellavel.IxsaLia.DataManager.Apis;
using Vellavel.IxsaLia.Infrastructure.Enums;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Helpers;
using Vellavel.IxsaLia.Infrastructure.Utilities;
using Vellavel.IxsaLia.Presentation.Controls.Common;
using Vellavel.IxsaLia.Presentation.Controls.Controls;
using SciChart.Core.Extensions;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls
{
    /// <summary>
    /// ForUserSelectStockDataGridControl.xaml 的交互逻辑
    /// </summary>
    public partial class ForUserSelectStockDataGridControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Filled once on the first Loaded with columns from index 3 onward; the long-press
        /// handlers toggle only these, so the first three columns always stay visible.
        /// </summary>
        List<DataGridColumn> _needDynamicOperateColumn = new List<DataGridColumn>();
        /// <summary>
        /// Row index saved on Unloaded; -1 means nothing saved. After a scroll restore it is set to
        /// 0, not -1, so a later fallback picks row 0 either way.
        /// </summary>
        private int _lastSelectedIndex = -1;
        /// <summary>
        /// Vertical offset saved on Unloaded; -1 means nothing to restore. SetFirstRowCellFocus
        /// applies it once and clears it.
        /// </summary>
        private double _lastSelectedOffset = -1;
        /// <summary>
        /// Looked up lazily by GetScrollViewer and null until a sort event or an Unloaded with a
        /// selected row.
        /// </summary>
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Separates the first Loaded, which captures columns, from later reloads that only
        /// refocus.
        /// </summary>
        bool loaded = false;
        /// <summary>
        /// Records the row that SetFirstRowCellFocus selected last.
        /// </summary>
        private int _selectionAnchorIndex = -1;
        public ForUserSelectStockDataGridControl()
        {
            InitializeComponent();

            EventAggregator.Instance.GetEvent<SortEvent>().Unsubscribe(OnSortEvent);
            // The filter limits OnSortEvent to messages on the MarketQuote channel.
            EventAggregator.Instance.GetEvent<SortEvent>().Subscribe(OnSortEvent, t => t == MessageChannel.MarketQuote);

            Loaded -= ForUserSelectStockDataGridControl_Loaded;

            Loaded += ForUserSelectStockDataGridControl_Loaded;
            Unloaded += (s, e) =>
            {
                // Index and offset are saved only when a row is selected; the scroll viewer is looked
                // up here if no sort event has found it yet, and the offset is -1 without one.
                if (StockGrid.SelectedIndex >= 0)
                {
                    if (_scrollViewer == null) GetScrollViewer();
                    _lastSelectedIndex = StockGrid.SelectedIndex;
                    _lastSelectedOffset = _scrollViewer?.VerticalOffset ?? -1;
                }
            };
        }

        private void ForUserSelectStockDataGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A reload after Unloaded only refocuses, which also applies the saved index and
            // offset. Returning here keeps the columns from being captured twice.
            if (loaded)
            {
                SetFirstRowCellFocus(true);
                return;
            }
            loaded = true;
            if (StockGrid.Columns.Count > 3)
            {
                // For example, with 8 columns the indexes 3 to 7 are captured, which is five
                // columns.
                for (int i = 3; i < StockGrid.Columns.Count; i++)
                {
                    var col = StockGrid.Columns[i];
                    _needDynamicOperateColumn.Add(col);
                }
            }
            //数据加载完成后执行
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                // Queued at Loaded priority so the rows exist before a row is selected and a cell
                // is focused.
                SetFirstRowCellFocus(true);
            }));
        }

        /// <summary>
        /// 设置行选中然后第一个cell也选中使右键菜单可以弹出
        /// </summary>
        private void SetFirstRowCellFocus(bool force = true, int targetIndex = -1)
        {
            // Key handlers pass false so they re-sync the selection without focusing the grid
            // again.
            if (force)
            {
                StockGrid.Focus(); // 激活 DataGrid 的焦点
            }
            // With no items nothing is selected, although a forced call has already focused the
            // grid.
            if (!StockGrid.Items.Any()) return;

            // 检查是否由 Ctrl 或 Shift 导致的选中，不要强制选中行并影响焦点控制
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0 && StockGrid.SelectedItems.Count > 0)
                return;


            // Resolution order with no target is: current selection, then saved index if in range,
            // then row 0. For example, with SelectedIndex -1 and a saved index of 5, 10 items give
            // row 5 and 4 items give row 0.
            int index = 0; // 默认选中第一行


            if (targetIndex == -1)
            {
                // 1. 优先使用当前内部的选中索引
                if (StockGrid.SelectedIndex >= 0)
                {
                    index = StockGrid.SelectedIndex;
                }
                // 2. 如果没有，尝试恢复卸载前的索引
                else if (_lastSelectedIndex >= 0 && _lastSelectedIndex < StockGrid.Items.Count)
                {
                    index = _lastSelectedIndex;
                }
                // 3. 否则默认第一行
                else
                {
                    index = 0;
                }

                // 4. 如果当前有选中项，以选中项为准
                if (StockGrid.SelectedItem != null)
                {
                    // Repeats step 1, so an existing selection always wins over the saved index.
                    if (StockGrid.SelectedIndex >= 0)
                    {
                        index = StockGrid.SelectedIndex;
                    }
                }
            }
            else
            {
                // An out-of-range target falls back to row 0; for example, target 12 with 10 items
                // selects row 0.
                if (StockGrid.Items.Count > targetIndex && targetIndex >= 0)
                {
                    index = targetIndex;
                }
            }
            // 5. 设置选中行
            StockGrid.SelectedIndex = index;
            _selectionAnchorIndex = index;
            // 6. 恢复滚动位置
            if (_lastSelectedOffset > -1)
            {
                // The offset is restored after the selection is set and is used only once. With no
                // scroll viewer found yet it is still cleared.
                _scrollViewer?.ScrollToVerticalOffset(_lastSelectedOffset);
                _lastSelectedOffset = -1; // 清除状态
                _lastSelectedIndex = 0; //重置状态
            }
            // Focus goes to the cell in column 0 of the chosen row. It is skipped when no cell is
            // returned or the cell already has focus.
            var firstCell = DataGridPlus.GetCell(StockGrid, index, 0);
            if (firstCell != null && !firstCell.IsFocused)
            {
                firstCell?.Focus();
            }
        }

        private void OnSortEvent(MessageChannel message)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                // After a sort the view scrolls to the top before refocusing, so a kept selection
                // keeps its index but the viewport starts at offset 0.
                if (_scrollViewer == null) GetScrollViewer();
                _scrollViewer?.ScrollToVerticalOffset(0);
                SetFirstRowCellFocus(true);
            }));
        }

        private void GetScrollViewer()
        {
            if (_scrollViewer == null)
            {
                // The DataGrid's Scroll pattern provider is the ScrollViewerAutomationPeer of its
                // inner ScrollViewer, and Owner gives that ScrollViewer. If no provider is
                // returned the field stays null, and callers use null-conditional calls.
                var scrollViewerAP = new DataGridAutomationPeer(StockGrid).GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;
                if (scrollViewerAP == null)
                    return;
                if (scrollViewerAP.Owner is ScrollViewer scrollViewer)
                {
                    _scrollViewer = scrollViewer;
                }
            }
        }

        private void StockGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //键盘方向键控制上下优先执行
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.PageDown || e.Key == Key.PageUp)
            {               
                // 跨线程处理（如后台线程触发）
                if (!Dispatcher.CheckAccess())
                {
                    // A call off the UI thread is re-run synchronously on it.
                    Dispatcher.Invoke(() => StockGrid_PreviewKeyDown(sender, e));
                    return;
                }
                // 安全判断
                if (StockGrid == null || !StockGrid.IsLoaded) return;

                // Only plain navigation re-syncs the selection; Ctrl or Shift is left to extend
                // the multi-selection.
                if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == 0)
                {
                    SetFirstRowCellFocus(false);
                }
                // A single press ends here. Only auto-repeated key-downs from a held key set the
                // flag and hide the columns.
                if (!e.IsRepeat)
                {
                    return;
                }
                if(StockGrid.DataContext is IDataGridViewModel viewModel)
                {
                    // Set while the key is held; PreviewKeyUp reads it to decide whether to report
                    // the final row.
                    viewModel.IgnoreSelectedChanged = true;
                }
                
                HandlerLongPress();
            }
        }

        private void StockGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void StockGrid_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            #region 恢复操作
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.PageDown || e.Key == Key.PageUp)
            {
                // Ignores key events that are not key-up transitions.
                if (!e.IsUp) return;

                // 跨线程处理（如后台线程触发）
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(() => StockGrid_PreviewKeyUp(sender, e));
                    return;
                }
                // 安全判断
                if (StockGrid == null || !StockGrid.IsLoaded) return;
                
                if(StockGrid.DataContext is IDataGridViewModel viewModel)
                {
                    if (viewModel.IgnoreSelectedChanged)
                    {
                        // Only when the sender is a NewDataGrid is its index copied back and
                        // OnContractChanged called once for the row where the hold ended.
                        if(sender is NewDataGrid grid)
                        {
                            StockGrid.SelectedIndex = grid.SelectedIndex;
                            viewModel.OnContractChanged();
                        }  
                    }
                    // Cleared in every case so the next short press starts clean.
                    viewModel.IgnoreSelectedChanged = false;
                }
                
                HandlerOnReleaseLongPress();
                // After the hidden columns reappear, the view scrolls back to the left edge.
                _scrollViewer?.ScrollToHorizontalOffset(0);
            }
            #endregion
        }

        private void StockGrid_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }

        private void StockGrid_OnScroll(object sender, ScrollEventArgs e)
        {
        }

        /// <summary>
        /// 长按动态隐藏非固定列
        /// </summary>
        private void HandlerLongPress()
        {
            if (!Dispatcher.CheckAccess())
            {
                // Re-run on the UI thread because column visibility is a dependency property.
                Dispatcher.Invoke(HandlerLongPress);
                return;
            }
            foreach (var column in _needDynamicOperateColumn)
            {
                column.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 长按交互键停止
        /// </summary>
        private void HandlerOnReleaseLongPress()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(HandlerOnReleaseLongPress);
                return;
            }
            foreach (var column in _needDynamicOperateColumn)
            {
                column.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 恢复行顺序
        /// </summary>
        private void RestoreRowOrderClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                // The grid is found by walking up from the button through its column header.
                var headerControl = btn.FindVisualParent<DataGridColumnHeader>();
                var dataGrid = headerControl?.FindVisualParent<DataGrid>();
                if (dataGrid == null)
                    return;
                // ToList forces the lambda to run, clearing SortDirection on every column;
                // GetSortState then returns false and drag reordering is allowed.
                dataGrid.Columns.Select(x => { x.SortDirection = null; return x; }).ToList();
            }
        }

        /// <summary>
        /// 拖拽相关
        /// </summary>
        private Point _dragStartPoint;
        /// <summary>
        /// Becomes true once the pointer passes the system drag distance after a press on
        /// _draggedRow.
        /// </summary>
        private bool _isDragging;
        private DataGridRow _draggedRow;
        private Adorner _dragAdorner;
        private AdornerLayer _adornerLayer;

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var original = e.OriginalSource as DependencyObject;
        }

        private void StockGrid_MouseMove_Drag(object sender, MouseEventArgs e)
        {
            // Without a pressed row, mouse moves are ignored.
            if (_draggedRow == null) return;

            var currentPosition = e.GetPosition(StockGrid);
            var diff = currentPosition - _dragStartPoint;

            // 仅在拖拽距离足够时启动拖拽
            if (!_isDragging && (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                _isDragging = true;
                // The dragged row is selected when the drag actually starts, not on the press.
                _draggedRow.IsSelected = true;

                // 改进拖拽适配器创建
                CreateDragAdorner(_draggedRow, _dragStartPoint);
            }
            if (_isDragging)
            {
                // The adorner follows the pointer on each move once dragging.
                UpdateDragAdornerPosition(currentPosition);
            }
        }

        private void StockGrid_MouseLeftButtonUp_Drag(object sender, MouseButtonEventArgs e)
        {
            // 释放鼠标捕获
            StockGrid.ReleaseMouseCapture();

            // 取消订阅事件以避免重复执行
            StockGrid.MouseMove -= StockGrid_MouseMove_Drag;
            // Both drag handlers are detached here, so they must be attached again together with
            // mouse capture for the next drag.
            StockGrid.MouseLeftButtonUp -= StockGrid_MouseLeftButtonUp_Drag;

            if (_isDragging && _draggedRow != null)
            {
                var dropPosition = e.GetPosition(StockGrid);
                var dropTarget = FindDropTargetRow(dropPosition);

                // A drop outside a row or on the dragged row itself only cleans up.
                if (dropTarget != null && dropTarget != _draggedRow)
                {
                    var dropTargetDataContext = dropTarget.DataContext;
                    var draggedDataContext = _draggedRow.DataContext;

                    var bNeedMove = dropTargetDataContext != null && draggedDataContext != null;
                    if (bNeedMove)
                    {
                        // Indexes come from Items, the grid's current view order.
                        var toIndex = StockGrid.Items.IndexOf(dropTargetDataContext);
                        var fromIndex = StockGrid.Items.IndexOf(draggedDataContext);

                        // Moving is allowed only when no column shows a sort direction; otherwise
                        // a message is shown.
                        if (!GetSortState())
                        {
                            MoveTo(fromIndex, toIndex);
                        }
                        else
                        {
                            ApiBase.UiService.ShowEx("仅默认排序可改变顺序");
                        }
                    }
                }
            }

            // Runs on every release so the adorner and drag state never outlive the gesture.
            CleanupDrag();
        }

        /// <summary>
        /// 创建拖拽适配器
        /// </summary>
        private void CreateDragAdorner(DataGridRow row, Point position)
        {
            _adornerLayer = AdornerLayer.GetAdornerLayer(StockGrid);
            // With no adorner layer there is no visual, but the drag and drop logic still runs.
            if (_adornerLayer == null) return;

            _dragAdorner = new DragRowAdorner(StockGrid, row, position);
            _adornerLayer.Add(_dragAdorner);
        }

        /// <summary>
        /// 更新拖拽适配器位置
        /// </summary>
        private void UpdateDragAdornerPosition(Point position)
        {
            // Only a DragRowAdorner can be moved.
            if (_dragAdorner is DragRowAdorner adorner)
            {
                adorner.UpdatePosition(position);
            }
        }
        
        /// <summary>
        /// 查找拖放目标行
        /// </summary>
        private DataGridRow FindDropTargetRow(Point position)
        {
            var hitTestResult = VisualTreeHelper.HitTest(StockGrid, position);
            var visual = hitTestResult?.VisualHit;
            return null;
        }

        /// <summary>
        /// 清理拖拽状态
        /// </summary>
        private void CleanupDrag()
        {
            // Removes the adorner from the grid's current adorner layer before clearing the
            // reference.
            if (_dragAdorner != null)
            {
                var adornerLayer = AdornerLayer.GetAdornerLayer(StockGrid);
                adornerLayer?.Remove(_dragAdorner);
                _dragAdorner = null;
            }

            // Resetting these makes the next mouse move a no-op until a new row is pressed.
            _isDragging = false;
            _draggedRow = null;
        }

        /// <summary>
        /// 获取是否处于排序状态
        /// </summary>
        private bool GetSortState()
        {
            foreach (var item in StockGrid.Columns)
            {
                // A single column with any sort direction counts as sorted.
                if (item.SortDirection != null)
                    return true;
            }
            return false;
        }

        private void MoveTo(int oldIndex, int newIndex)
        {

            var vm = StockGrid.DataContext;
            // Without a DataContext nothing moves and focus is left unchanged.
            if (vm == null)
            {
                return;
            }
            (vm as dynamic).MoveTo(oldIndex, newIndex);
            //更新焦点位置
            SetFirstRowCellFocus(true, newIndex);
            // 更新行序号
            RefreshRowHeaders();
        }

        /// <summary>
        /// 刷新行头
        /// </summary>
        private void RefreshRowHeaders()
        {
            for (int i = 0; i < StockGrid.Items.Count; i++)
            {
                // Only rows that have generated containers are renumbered; on a virtualized grid
                // that is mostly the visible rows. Numbers are 1-based, so index 0 shows "1".
                if (StockGrid.ItemContainerGenerator.ContainerFromIndex(i) is DataGridRow row)
                {
                    row.Header = (i + 1).ToString();
                }
            }
        }

        private void DataGridRow_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            
        }


    }
}
