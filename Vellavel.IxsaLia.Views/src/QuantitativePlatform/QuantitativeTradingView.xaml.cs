/*
 * Hosts a trading page whose view model is built from services taken from the service locator, and
 * keeps two text columns sized to their content: the log table's content column and the order
 * table's feedback column. Load, size, visibility and collection change events all go through two
 * schedule methods. Each is guarded by a pending flag, so many triggers before the dispatcher runs
 * collapse into one deferred width update. Each update finds the inner DataGrid and measures the
 * widest header or item text. It then either pins the column to that pixel width when the text
 * would not fit the remaining viewport, or returns it to one star so it fills the space.
 * Collection handlers are attached on load and detached on unload, with flags that prevent double
 * subscription.
 */
using Vellavel.IxsaLia.Presentation.ViewModels.Common.Dialog;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Vellavel.IxsaLia.Infrastructure.Extensions;
using Vellavel.IxsaLia.Infrastructure.Plugins;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;
using Vellavel.IxsaLia.Views.CommonControls;
using CommonServiceLocator;
using Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.QuantitativePlatform;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    /// <summary>
    /// QuantitativeTradingView.xaml 的交互逻辑
    /// </summary>
    [PageLocator("量化交易")]
    public partial class QuantitativeTradingView : UserControl, IPage
    {
        /// <summary>
        /// Column positions in the log table: the time and title widths are subtracted from the
        /// viewport, and only the content column at index 2 is resized.
        /// </summary>
        private const int LogTimeColumnIndex = 0;
        private const int LogTitleColumnIndex = 1;
        private const int LogContentColumnIndex = 2;
        /// <summary>
        /// Added after rounding the measured text up, so text measuring 131.2 becomes 132 + 24 =
        /// 156 pixels.
        /// </summary>
        private const double LogContentColumnPadding = 24d;
        /// <summary>
        /// The feedback column is the twelfth order column, and every column before it (indexes 0
        /// to 10) counts toward the width taken from the viewport.
        /// </summary>
        private const int OrderFeedbackColumnIndex = 11;
        private const double OrderFeedbackColumnPadding = 24d;
        private readonly QuantitativeTradingViewModel _viewModel;
        /// <summary>
        /// Set while a width update is queued on the dispatcher and cleared when it runs, so
        /// further triggers in between queue nothing more.
        /// </summary>
        private bool _isLogColumnWidthUpdatePending;
        private bool _isOrderColumnWidthUpdatePending;
        /// <summary>
        /// Track whether the collection handlers are attached, so a repeated Loaded does not attach
        /// them twice and Unloaded only detaches what was attached.
        /// </summary>
        private bool _isLogListSubscribed;
        private bool _isOrderListSubscribed;

        public QuantitativeTradingView()
        {
            InitializeComponent();
            // TryGetInstance is used, so a service that cannot be resolved comes back as null and
            // is passed to the view model as is.
            var dialogManager = ServiceLocator.Current.TryGetInstance<IDialogManager>();
            var strategyDataService = ServiceLocator.Current.TryGetInstance<IStrategyDataService>();
            _viewModel = new QuantitativeTradingViewModel(dialogManager, strategyDataService);
            DataContext = _viewModel;
            Loaded += QuantitativeTradingView_Loaded;
            Unloaded += QuantitativeTradingView_Unloaded;
            SizeChanged += QuantitativeTradingView_SizeChanged;
            LogTable.IsVisibleChanged += LogTable_IsVisibleChanged;
            // The order table is looked up by name rather than through a field, so its visibility
            // hook is added only when such an element exists.
            var orderTable = GetOrderTable();
            if (orderTable != null)
            {
                orderTable.IsVisibleChanged += OrderTable_IsVisibleChanged;
            }
        }

        private void QuantitativeTradingView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isLogListSubscribed)
            {
                _viewModel.LogList.CollectionChanged += LogList_CollectionChanged;
                _isLogListSubscribed = true;
            }

            if (!_isOrderListSubscribed)
            {
                _viewModel.OrderList.CollectionChanged += OrderList_CollectionChanged;
                _isOrderListSubscribed = true;
            }

            // Handlers are attached before OnViewLoaded, so any items it adds to either list also
            // schedule width updates.
            _viewModel.OnViewLoaded();
            // Updates are queued now at Loaded priority and again at the lower ContextIdle
            // priority, so a second measurement runs once binding and layout have settled; if the
            // first is still pending, the pending flag turns the second call into a no-op.
            ScheduleLogContentColumnWidthUpdate();
            ScheduleOrderFeedbackColumnWidthUpdate();

            Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.ContextIdle,
                new Action(ScheduleLogContentColumnWidthUpdate));
            Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.ContextIdle,
                new Action(ScheduleOrderFeedbackColumnWidthUpdate));
        }

        private void QuantitativeTradingView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_isLogListSubscribed)
            {
                _viewModel.LogList.CollectionChanged -= LogList_CollectionChanged;
                _isLogListSubscribed = false;
            }

            if (_isOrderListSubscribed)
            {
                _viewModel.OrderList.CollectionChanged -= OrderList_CollectionChanged;
                _isOrderListSubscribed = false;
            }
            // Cleanup runs on every unload; a later Loaded reattaches the handlers and calls
            // OnViewLoaded again.
            _viewModel.Cleanup();
        }

        private void QuantitativeTradingView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ScheduleLogContentColumnWidthUpdate();
            ScheduleOrderFeedbackColumnWidthUpdate();
        }

        private void LogList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ScheduleLogContentColumnWidthUpdate();
        }

        private void OrderList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ScheduleOrderFeedbackColumnWidthUpdate();
        }

        /// <summary>
        /// Becoming hidden does nothing; becoming visible re-measures both the log and the order
        /// columns, now and again at ContextIdle.
        /// </summary>
        private void LogTable_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!LogTable.IsVisible)
            {
                return;
            }

            ScheduleLogContentColumnWidthUpdate();
            ScheduleOrderFeedbackColumnWidthUpdate();
            Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.ContextIdle,
                new Action(ScheduleLogContentColumnWidthUpdate));
            Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.ContextIdle,
                new Action(ScheduleOrderFeedbackColumnWidthUpdate));
        }

        /// <summary>
        /// Only the feedback column is re-measured when the order table becomes visible.
        /// </summary>
        private void OrderTable_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var orderTable = GetOrderTable();
            if (orderTable == null || !orderTable.IsVisible)
            {
                return;
            }

            ScheduleOrderFeedbackColumnWidthUpdate();
            Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.ContextIdle,
                new Action(ScheduleOrderFeedbackColumnWidthUpdate));
        }

        private void ScheduleLogContentColumnWidthUpdate()
        {
            // Nothing is queued before the control is loaded, because the Loaded handler schedules
            // its own updates.
            if (!IsLoaded || _isLogColumnWidthUpdatePending)
            {
                return;
            }

            _isLogColumnWidthUpdatePending = true;
            // Loaded priority is below DataBind and Render, so pending bindings and layout run
            // before the measurement.
            Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Loaded,
                new Action(() =>
                {
                    // The flag is cleared before the update, so a retry that the update queues for
                    // a zero-width viewport can schedule again.
                    _isLogColumnWidthUpdatePending = false;
                    UpdateLogContentColumnWidth();
                }));
        }

        private void ScheduleOrderFeedbackColumnWidthUpdate()
        {
            if (!IsLoaded || _isOrderColumnWidthUpdatePending)
            {
                return;
            }

            _isOrderColumnWidthUpdatePending = true;
            Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Loaded,
                new Action(() =>
                {
                    _isOrderColumnWidthUpdatePending = false;
                    UpdateOrderFeedbackColumnWidth();
                }));
        }

        private void UpdateLogContentColumnWidth()
        {
            if (LogTable == null || LogTable.Columns.Count <= LogContentColumnIndex)
            {
                return;
            }

            // Fonts and the viewport come from the first DataGrid found in the table's visual
            // tree.
            var dataGrid = FindDescendant<DataGrid>(LogTable);
            if (dataGrid == null)
            {
                return;
            }

            // Forces a layout pass so that ActualWidth and ViewportWidth reflect the current size.
            dataGrid.UpdateLayout();

            var scrollViewer = FindDescendant<ScrollViewer>(dataGrid);
            // The scroll viewer's viewport leaves out its scrollbar; without a loaded viewer, the
            // grid width minus its left and right borders is used instead.
            var viewportWidth = scrollViewer != null && scrollViewer.ViewportWidth > 0 && scrollViewer.IsLoaded
                ? scrollViewer.ViewportWidth
                : dataGrid.ActualWidth - dataGrid.BorderThickness.Left - dataGrid.BorderThickness.Right;

            // A width of zero or less means the grid is not laid out yet, so the measurement is
            // retried at ContextIdle.
            if (viewportWidth <= 0)
            {
                Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.ContextIdle,
                    new Action(ScheduleLogContentColumnWidthUpdate));
                return;
            }

            var timeColumn = LogTable.Columns[LogTimeColumnIndex];
            var titleColumn = LogTable.Columns[LogTitleColumnIndex];
            var contentColumn = LogTable.Columns[LogContentColumnIndex];

            // Example: viewport 800, time 150 and title 120 give 800 − 150 − 120 − 2 = 528
            // available, never less than the column's MinWidth.
            var availableContentWidth = Math.Max(
                contentColumn.MinWidth,
                viewportWidth - GetColumnWidth(timeColumn) - GetColumnWidth(titleColumn) - 2d);
            // Preferred width is the widest of the header and every log content text, plus
            // padding, and at least MinWidth.
            var preferredContentWidth = Math.Max(
                contentColumn.MinWidth,
                MeasureLogContentWidth(dataGrid, Convert.ToString(contentColumn.Header)));

            // Text wider than the space by more than 1 pixel gets a fixed pixel width; for
            // example, a preferred 700 against 528 available sets 700 pixels.
            if (preferredContentWidth > availableContentWidth + 1d)
            {
                // Width is only reassigned when it is not already absolute or when the actual
                // width is more than 1 pixel away from the preferred width.
                if (!contentColumn.Width.IsAbsolute ||
                    Math.Abs(contentColumn.ActualWidth - preferredContentWidth) > 1d)
                {
                    contentColumn.Width = new DataGridLength(preferredContentWidth, DataGridLengthUnitType.Pixel);
                }
            }
            else if (contentColumn.Width.UnitType != DataGridLengthUnitType.Star)
            {
                // When the text fits, the column goes back to one star to fill the remaining
                // width; the assignment is skipped when it is already star.
                contentColumn.Width = new DataGridLength(1d, DataGridLengthUnitType.Star);
            }
        }

        /// <summary>
        /// Follows the same fit-or-pin rule as the log column, but the available width is the
        /// viewport minus all columns before the feedback column.
        /// </summary>
        private void UpdateOrderFeedbackColumnWidth()
        {
            var orderTable = GetOrderTable();
            if (orderTable == null || orderTable.Columns.Count <= OrderFeedbackColumnIndex)
            {
                return;
            }

            var dataGrid = FindDescendant<DataGrid>(orderTable);
            if (dataGrid == null)
            {
                return;
            }

            dataGrid.UpdateLayout();

            var scrollViewer = FindDescendant<ScrollViewer>(dataGrid);
            var viewportWidth = scrollViewer != null && scrollViewer.ViewportWidth > 0 && scrollViewer.IsLoaded
                ? scrollViewer.ViewportWidth
                : dataGrid.ActualWidth - dataGrid.BorderThickness.Left - dataGrid.BorderThickness.Right;

            if (viewportWidth <= 0)
            {
                Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.ContextIdle,
                    new Action(ScheduleOrderFeedbackColumnWidthUpdate));
                return;
            }

            var feedbackColumn = orderTable.Columns[OrderFeedbackColumnIndex];
            var preferredFeedbackWidth = Math.Max(
                feedbackColumn.MinWidth,
                MeasureOrderFeedbackWidth(dataGrid, Convert.ToString(feedbackColumn.Header)));
            // Example: viewport 1200 and 950 taken by columns 0 to 10 give 1200 − 950 − 2 = 248,
            // never less than MinWidth.
            var availableFeedbackWidth = Math.Max(
                feedbackColumn.MinWidth,
                viewportWidth - GetVisibleOrderColumnsWidth() - 2d);

            if (preferredFeedbackWidth > availableFeedbackWidth + 1d)
            {
                if (!feedbackColumn.Width.IsAbsolute ||
                    Math.Abs(feedbackColumn.ActualWidth - preferredFeedbackWidth) > 1d)
                {
                    feedbackColumn.Width = new DataGridLength(
                        preferredFeedbackWidth,
                        DataGridLengthUnitType.Pixel);
                }
            }
            else if (feedbackColumn.Width.UnitType != DataGridLengthUnitType.Star)
            {
                feedbackColumn.Width = new DataGridLength(1d, DataGridLengthUnitType.Star);
            }
        }

        private double MeasureOrderFeedbackWidth(DataGrid dataGrid, string headerText)
        {
            var typeface = new Typeface(
                dataGrid.FontFamily,
                dataGrid.FontStyle,
                dataGrid.FontWeight,
                dataGrid.FontStretch);

            var maxWidth = MeasureTextWidth(headerText, typeface, dataGrid.FontSize);
            // Each item is cast to TradingOrderItem; an empty list leaves the header width, and
            // null feedback measures as 0.
            foreach (TradingOrderItem item in _viewModel.OrderList)
            {
                maxWidth = Math.Max(maxWidth, MeasureTextWidth(item.Feedback, typeface, dataGrid.FontSize));
            }

            return Math.Ceiling(maxWidth) + OrderFeedbackColumnPadding;
        }

        /// <summary>
        /// Sums GetColumnWidth for columns 0 through 10, and returns 0 when the table is missing or
        /// has no feedback column.
        /// </summary>
        private double GetVisibleOrderColumnsWidth()
        {
            var orderTable = GetOrderTable();
            if (orderTable == null || orderTable.Columns.Count <= OrderFeedbackColumnIndex)
            {
                return 0d;
            }

            var width = 0d;
            for (var i = 0; i < OrderFeedbackColumnIndex; i++)
            {
                width += GetColumnWidth(orderTable.Columns[i]);
            }

            return width;
        }

        /// <summary>
        /// Null when no element has that name or the element is not a LanrinexStandardTable.
        /// </summary>
        private LanrinexStandardTable GetOrderTable()
        {
            return FindName("OrderTable") as LanrinexStandardTable;
        }

        private double MeasureLogContentWidth(DataGrid dataGrid, string headerText)
        {
            var typeface = new Typeface(
                dataGrid.FontFamily,
                dataGrid.FontStyle,
                dataGrid.FontWeight,
                dataGrid.FontStretch);

            var maxWidth = MeasureTextWidth(headerText, typeface, dataGrid.FontSize);
            foreach (TradingLogItem item in _viewModel.LogList)
            {
                maxWidth = Math.Max(maxWidth, MeasureTextWidth(item.Content, typeface, dataGrid.FontSize));
            }

            // Example: widest text 301.4 becomes 302 + 24 = 326.
            return Math.Ceiling(maxWidth) + LogContentColumnPadding;
        }

        /// <summary>
        /// Measures a single line with the grid's typeface and size under the current culture; the
        /// brush plays no part in the width.
        /// </summary>
        private static double MeasureTextWidth(string text, Typeface typeface, double fontSize)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0d;
            }

            var formattedText = new FormattedText(
                text,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                typeface,
                fontSize,
                Brushes.Transparent);
            // Trailing spaces are counted so that text ending in spaces is not cut off.
            return formattedText.WidthIncludingTrailingWhitespace;
        }

        /// <summary>
        /// Uses the laid-out width when present, otherwise a declared pixel width, otherwise
        /// MinWidth, which covers star or auto columns not yet laid out.
        /// </summary>
        private static double GetColumnWidth(DataGridColumn column)
        {
            if (column.ActualWidth > 0)
            {
                return column.ActualWidth;
            }

            if (column.Width.IsAbsolute)
            {
                return column.Width.Value;
            }

            return column.MinWidth;
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first match and never tests the root
        /// itself; a null root or no match gives null.
        /// </summary>
        private static T FindDescendant<T>(DependencyObject root) where T : DependencyObject
        {
            if (root == null)
            {
                return null;
            }

            var childCount = VisualTreeHelper.GetChildrenCount(root);
            for (var i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                if (child is T match)
                {
                    return match;
                }

                var descendant = FindDescendant<T>(child);
                if (descendant != null)
                {
                    return descendant;
                }
            }

            return null;
        }

        private void PositionTable_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Stores a 1-based row number in the row's Tag, so the row at index 0 gets 1.
            e.Row.Tag = e.Row.GetIndex() + 1;
        }
    }
}
