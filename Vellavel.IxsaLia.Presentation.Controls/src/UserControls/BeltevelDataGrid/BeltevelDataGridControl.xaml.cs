/*
 * Code-behind for a stock grid. It reports its visible row window to a BeltevelDataGridViewModel,
 * resets selection and scroll on sort events, and spaces out repeated Up/Down presses. Each scroll
 * change computes the first visible row and a row count padded by 10; the ThottleAction then runs
 * UpdateIndex, which pushes both values to the view model on the dispatcher. Sort events from the
 * aggregator select row 0 and scroll to the top, finding the ScrollViewer through the grid's
 * automation peer on first use. Selection changes copy the grid's selected items into the view
 * model.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Vellavel.IxsaLia.Infrastructure.Events.Base;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Utilities;
using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.Base;
using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.StockGridModules;
using Vellavel.IxsaLia.Core.Extensions;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls.BeltevelDataGrid
{
    /// <summary>
    ///综合个股
    ///增仓分析
    ///基金
    /// </summary>
    public partial class BeltevelDataGridControl
    {
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Wraps UpdateIndex; each scroll change calls it with 500 instead of calling UpdateIndex
        /// directly.
        /// </summary>
        private ThottleAction updateIndexAction;
        /// <summary>
        /// A one-shot 30 ms timer. While it runs, isKeyDownHandle stays true and further arrow keys
        /// are swallowed.
        /// </summary>
        private DispatcherTimer updateOffsetTimer;
        private bool loaded;
        private int _rowIndex = 0;
        /// <summary>
        /// Starts at 100 rows until the first scroll event replaces it with a value computed from
        /// the viewport.
        /// </summary>
        private int _displayCount = DisplayCount;
        private const int DisplayCount = 100;
        private bool isKeyDownHandle = false;
        public BeltevelDataGridControl()
        {
            InitializeComponent();
            updateIndexAction = new ThottleAction(UpdateIndex);
            // Unsubscribing before subscribing keeps OnSortEvent registered once. The filter
            // admits only sort events on the BeltevelDataGrid channel.
            EventAggregator.Instance.GetEvent<SortEvent>().Unsubscribe(OnSortEvent);
            EventAggregator.Instance.GetEvent<SortEvent>().Subscribe(OnSortEvent, ThreadOption.UIThread, keepSubscriberReferenceAlive: false, messageFilter: messageType => messageType == MessageChannel.BeltevelDataGrid);
            // Removing the handler before adding it keeps a single Loaded handler even if this
            // code runs again on the same instance.
            this.Loaded -= BeltevelDataGridControl_Loaded;
            this.Loaded += BeltevelDataGridControl_Loaded;
            updateOffsetTimer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(30) };
            updateOffsetTimer.Tick += UpdateOffsetTimer_Tick;
        }

        private void UpdateOffsetTimer_Tick(object sender, EventArgs e)
        {
            // Stopping on the first tick makes the timer one-shot, and clearing the flag lets the
            // next arrow key through.
            updateOffsetTimer.Stop();
            isKeyDownHandle = false;
        }

        private void BeltevelDataGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree; the flag limits
            // the setup below to the first time.
            if (loaded)
                return;
            loaded = true;
            var vm = this.DataContext as BeltevelDataGridViewModel;
            // For the "FundQuotation" view model, the two total-stock columns are hidden; every
            // other view model keeps them.
            if (vm != null && vm.NameSpace == "FundQuotation")
            {
                TotalStockValueCol.Visibility = Visibility.Collapsed;
                TotalStockNumCol.Visibility = Visibility.Collapsed;
            }
            // SystemIdle priority defers this until the dispatcher is idle. Row 0 is then selected
            // and focused only if the grid has rows and nothing is selected yet.
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, (Action)(() =>
            {
                if (StockGrid.Items.Count > 0 && StockGrid.SelectedIndex < 0)
                {
                    StockGrid.SelectedIndex = 0;
                    StockGrid.Focus();
                }
            }));
        }

        private void OnSortEvent(MessageChannel message)
        {
            if (_scrollViewer == null)
            {
                GetScrollViewer();
            }
            // If row 0 is already selected, it is cleared first so that setting 0 is a real change
            // and SelectionChanged fires for the re-sorted first row.
            if (StockGrid.SelectedIndex == 0)
            {
                StockGrid.SelectedIndex = -1;
            }
            StockGrid.SelectedIndex = 0;
            // If no ScrollViewer was found, the scroll reset is skipped, and the lookup is tried
            // again on the next sort event.
            _scrollViewer?.ScrollToVerticalOffset(0);
        }

        /// <summary>
        /// Finds the grid's ScrollViewer as the owner of the automation peer's Scroll pattern. If
        /// there is no such pattern or owner, the field stays null.
        /// </summary>
        private void GetScrollViewer()
        {
            if (_scrollViewer == null)
            {
                var automation = new DataGridAutomationPeer(StockGrid);
                if (automation.GetPattern(PatternInterface.Scroll) is ScrollViewerAutomationPeer scrollAutomation)
                {
                    if (!(scrollAutomation.Owner is ScrollViewer scrollViewer))
                    {
                        return;
                    }
                    _scrollViewer = scrollViewer;
                }
            }
        }

        private void StockGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Horizontal scrollbar changes are ignored, since they do not change which rows are
            // visible.
            if (e.OriginalSource is System.Windows.Controls.Primitives.ScrollBar s)
            {
                if (s.Orientation == Orientation.Horizontal)
                {
                    return;
                }
            }

            // A zero RowHeight returns early, before the pixel branch divides by it.
            if (StockGrid.RowHeight == 0)
                return;
            // With item scrolling, the offset and viewport are already counted in rows: offset 12
            // and viewport 20 give row 12 and a count of 30.
            if (VirtualizingPanel.GetScrollUnit(StockGrid) == ScrollUnit.Item)
            {
                _rowIndex = (int)Math.Ceiling(e.VerticalOffset);
                _displayCount = (int)e.ViewportHeight + 10;
            }
            else
            {
                // With pixel scrolling, pixels are converted to rows: offset 600, RowHeight 30 and
                // viewport 450 give row 20 and a count of 15 + 10 = 25.
                _rowIndex = (int)Math.Ceiling(e.VerticalOffset / StockGrid.RowHeight);
                _displayCount = (int)Math.Ceiling(e.ViewportHeight / StockGrid.RowHeight) + 10;
            }

            updateIndexAction.Invoke(500);
        }

        private void UpdateIndex()
        {
            // Dispatcher.Invoke runs the update on the control's dispatcher thread and blocks the
            // caller until it has finished.
            this.Dispatcher.Invoke(() =>
            {
                var viewmodel = this.DataContext as BeltevelDataGridViewModel;
                if (viewmodel != null)
                {
                    viewmodel.VisibleBeginIndex = _rowIndex;
                    viewmodel.SetScrollBarVisibleCount(_displayCount);
                }
            });
        }

        private void StockGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(DataContext is BeltevelDataGridViewModel viewmodel))
                return;
            // The view model's SelectedItems is rebuilt to match the grid exactly, so items that
            // were deselected are dropped.
            viewmodel.SelectedItems.Clear();
            foreach (var item in StockGrid.SelectedItems)
            {
                viewmodel.SelectedItems.Add(item);
            }

            // SetSelectEntity runs only when an item is selected; when the selection becomes
            // empty, SelectedItems is cleared but SetSelectEntity is not called.
            if (StockGrid.SelectedItem != null)
                viewmodel.SetSelectEntity(StockGrid.SelectedItem);
        }

        private async void StockGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                // While the 30 ms window is open, Up and Down presses are marked handled and
                // dropped, so the grid moves at most one row per window; other keys always pass.
                if (isKeyDownHandle)
                {
                    e.Handled = true;
                    return;
                }
                isKeyDownHandle = true;
                updateOffsetTimer.Start();
            }
        }
    }
}
