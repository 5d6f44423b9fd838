/*
 * Adds zoom, keyboard and cursor handling to a SciChart stock chart surface. When it is attached
 * with a DataContext whose type is named RealTimePriceChartViewModel, it tracks the surface's
 * focus and listens to the hot-key service's PreviewKeyDown, turning Up and Down pressed in the
 * main window into Zoom(1) and Zoom(-1). Zoom serializes work under a lock and narrows or widens
 * the X axis visible range, treating its bounds as point indices. It executes FrontRequestCommand
 * when few points remain outside the view, and refits the Y axis after a change succeeds.
 * Mouse-wheel steps feed a counter that is then reset, and a timer-driven path moves the screen
 * cursor onto the first OHLC series at _lastTime.
 */
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Infrastructure.Interfaces.Services;
using Vellavel.IxsaLia.Infrastructure.Interop;
using Vellavel.IxsaLia.Infrastructure.Utilities;
using Vellavel.IxsaLia.Presentation.ViewModels.Common;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Visuals.TradeChart;
using SciChart.Core.Extensions;
using SciChart.Core.Utility.Mouse;
using SciChart.Data.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Vellavel.IxsaLia.Presentation.Controls.Common.SciChartCommon
{
    /// <summary>
    /// 自定义点图,k线图的缩放,平移操作
    /// </summary>
    public class RealTimeZoomPanModifier : RelativeZoomModifierBase
    {
        #region Public Property
        /// <summary>
        /// 标识控件是否拥有焦点
        /// </summary>

        public bool IsFocus
        {
            get { return (bool)GetValue(IsFocusProperty); }
            set { SetValue(IsFocusProperty, value); }
        }
        /// <summary>
        /// Executed with a null parameter by both zoom-out paths when the visible range gets close
        /// to the start of the loaded data.
        /// </summary>
        public ICommand FrontRequestCommand
        {
            get { return (ICommand)GetValue(FrontRequestCommandProperty); }
            set { SetValue(FrontRequestCommandProperty, value); }
        }
        /// <summary>
        /// Gates FrontRequestCommand only in the rate-based ZoomOut; the range-based ZoomOut used
        /// by Zoom executes the command without checking it.
        /// </summary>
        public bool NeedFrontRequest
        {
            get { return (bool)GetValue(NeedFrontRequestProperty); }
            set { SetValue(NeedFrontRequestProperty, value); }
        }

        /// <summary>
        /// When false, EnableMouseMoveInfoModifier returns before any cursor positioning is
        /// scheduled.
        /// </summary>
        public bool IsShowCrossHair
        {
            get { return (bool)GetValue(IsShowCrossHairProperty); }
            set { SetValue(IsShowCrossHairProperty, value); }
        }
        /// <summary>
        /// Defaults to true; when false, Zoom returns at once, so the Up and Down keys are still
        /// consumed but change nothing.
        /// </summary>
        public bool ZoomEnabled
        {
            get { return (bool)GetValue(ZoomEnabledProperty); }
            set { SetValue(ZoomEnabledProperty, value); }
        }
        #endregion
        #region Private Property
        /// <summary>
        /// Serializes Zoom so two key presses cannot read and set the visible range at the same
        /// time.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Debounces cursor moves: each SetCursorPosition call replaces the pending action, which
        /// then runs after a delay of 30.
        /// </summary>
        private readonly TimeInvokeMethod _cursorTimer = new TimeInvokeMethod(false);
        /// <summary>
        /// Fraction of the visible span used by the range-based ZoomIn and passed to XAxis.ZoomBy
        /// in ZoomOut.
        /// </summary>
        private double ZoomFraction = 0.2;
        /// <summary>
        /// Guards AddEventHandler so focus handlers are not added twice; cleared by
        /// RemoveEventHandler.
        /// </summary>
        private bool _isRegisterEvent = false;
        /// <summary>
        /// 切换股票指针
        /// </summary>
        private int _switchPtr = 0;
        /// <summary>
        /// Anchor point for zooming and the cursor target; SetCursorPositionCore clears it after
        /// reading it, and when it is null the range-based ZoomIn anchors on diff / 2.
        /// </summary>
        private DateTime? _lastTime;
        #endregion

        /// <summary>
        /// Identifies the <see cref="IsFocus" /> dependency property
        /// </summary>
        public static readonly DependencyProperty IsFocusProperty = DependencyProperty.Register(nameof(IsFocus), typeof(bool), typeof(RealTimeZoomPanModifier), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="FrontRequestCommand" /> dependency property
        /// </summary>
        public static readonly DependencyProperty FrontRequestCommandProperty = DependencyProperty.Register(nameof(FrontRequestCommand), typeof(ICommand), typeof(RealTimeZoomPanModifier), new PropertyMetadata(null));
        public static readonly DependencyProperty NeedFrontRequestProperty = DependencyProperty.Register(nameof(NeedFrontRequest), typeof(bool), typeof(RealTimeZoomPanModifier), new PropertyMetadata(false));

        public static readonly DependencyProperty IsShowCrossHairProperty = DependencyProperty.Register(nameof(IsShowCrossHair), typeof(bool), typeof(RealTimeZoomPanModifier), new PropertyMetadata(false));

        public static readonly DependencyProperty ZoomEnabledProperty = DependencyProperty.Register(nameof(ZoomEnabled), typeof(bool), typeof(RealTimeZoomPanModifier), new PropertyMetadata(true));

        /// <summary>
        /// An event which is raised when the modifier is attached to a parent surface
        /// </summary>
        public override void OnAttached()
        {
            base.OnAttached();
            // With no DataContext at attach time no handlers are registered, so this modifier will
            // not react to keys or track focus.
            if (DataContext == null)
            {
                return;
            }
            // The check compares the runtime type name as a string, so a subclass or a renamed
            // view model does not get the handlers.
            if (DataContext.GetType().Name == "RealTimePriceChartViewModel")
            {
                AddEventHandler();
            }
        }
        /// <summary>
        /// An event which is raised when the modifier is detached from a parent surface
        /// </summary>
        public override void OnDetached()
        {
            base.OnDetached();
            // Runs for every data context, even when AddEventHandler never ran; removing handlers
            // that were never added is harmless.
            RemoveEventHandler();
        }

        /// <summary>
        /// Accumulates the wheel steps used to switch stocks
        /// </summary>
        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            base.OnModifierMouseWheel(e);
            // Marking the event handled keeps the wheel from being processed further by the chart.
            e.Handled = true;
            //上滚为正，下滚为负
            var rate = e.Delta / 120;
            _switchPtr += -1 * rate; //下滑切换下一支股票
            // The field itself is passed, so the mismatch check inside SwitchStock does not fire
            // on this path.
            SwitchStock(_switchPtr);
        }
        /// <summary>
        /// Logs when the argument differs from the counter, then resets the counter to zero;
        /// assigning ptr only changes the local parameter.
        /// </summary>
        private void SwitchStock(int ptr)
        {
            if (_switchPtr != ptr)
            {
                Logger.WriteLineError(string.Format("SwitchStock({0}) 切换股票时,切换的参数与实际不符(${1})", ptr, _switchPtr));
            }
            if (_switchPtr == 0)
            {
                return;
            }
            ptr = _switchPtr;
            _switchPtr = 0;
        }

        /// <summary>
        /// Zooms in around _lastTime. It keeps the visible span only when it is at least 30 points,
        /// and pulls each edge 10% of its distance toward the selected index. A null _lastTime
        /// makes .Value throw, which is caught, logged and returns false.
        /// </summary>
        private bool ZoomIn(int rate)
        {
            try
            {
                var time = _lastTime.Value;
                var xValues = ParentSurface.RenderableSeries[0].DataSeries.XValues;
                if (!xValues.Contains(time))
                {
                    return false;
                }
                if (XAxis == null)
                {
                    return false;
                }
                var axisParams = XAxis.VisibleRange;
                if (axisParams.Diff.ToDouble() < 30)
                {
                    return false;
                }
                var vMin = axisParams.Min.ToDouble();
                var vMax = axisParams.Max.ToDouble();
                var id = xValues.IndexOf(time) + 1;
                // Clamps the one-based index into the visible range. Example: vMin 0, vMax 100 and
                // index 80 give spans 8 and 2, so the new window is 8..98 before the shift.
                var select = Math.Max(vMin, Math.Min(vMax, id));
                var leftSpan = 0.1 * (select - vMin);
                var rightSpan = 0.1 * (vMax - select);
                var sMin = vMin + leftSpan;
                var sMax = vMax - rightSpan;
                // Continuing the example with DataRange.Max 150: GetPtr returns 30, so the window
                // becomes 38..128, moving toward the selected point.
                var ptr = GetPtr(vMin, vMax, sMin, sMax, select);
                var shiftedMin = sMin + ptr;
                var shiftedMax = sMax + ptr;
                // Zoom takes pixel coordinates, so the shifted index bounds are looked up as X
                // values and converted; a bound past the last index throws and is caught below.
                var left = XAxis.GetCoordinate(xValues[(int)(shiftedMin)] as IComparable);
                var right = XAxis.GetCoordinate(xValues[(int)(shiftedMax)] as IComparable);
                using (XAxis.SuspendUpdates())
                {
                    XAxis.Zoom(left, right);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ZoomIn():" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Widens the view around _lastTime by 10% of each edge's distance from the selected index,
        /// clamped to 0 and to DataRange.Max, then shifted with GetPtr as in ZoomIn.
        /// </summary>
        private bool ZoomOut(int rate)
        {
            try
            {
                var time = _lastTime.Value;
                var xValues = ParentSurface.RenderableSeries[0].DataSeries.XValues;
                if (!xValues.Contains(time))
                {
                    return false;
                }
                if (XAxis == null)
                {
                    return false;
                }
                var axisParams = XAxis.VisibleRange;
                // Stops when the view already spans more than the whole data range.
                if (axisParams.Diff.CompareTo(XAxis.DataRange.Diff) > 0)
                {
                    return false;
                }

                var vMin = axisParams.Min.ToDouble();
                var vMax = axisParams.Max.ToDouble();
                // Requests earlier data when the left edge is already within UserCommon.MaMaxValue
                // of index 0; the check below can run the command a second time for the widened
                // edge.
                if (vMin <= UserCommon.MaMaxValue && NeedFrontRequest)
                {
                    FrontRequestCommand?.Execute(null);
                }
                var id = xValues.IndexOf(time) + 1;
                var select = Math.Max(vMin, Math.Min(vMax, id));
                var leftSpan = 0.1 * (select - vMin);
                var sMin = Math.Max(vMin - leftSpan, 0);

                if (sMin <= UserCommon.MaMaxValue && NeedFrontRequest)
                {
                    FrontRequestCommand?.Execute(null);
                }
                var rightSpan = 0.1 * (vMax - select);
                var dataRangeMax = XAxis.DataRange.Max.ToDouble();
                var sMax = Math.Min(vMax + rightSpan, dataRangeMax);
                var ptr = GetPtr(vMin, vMax, sMin, sMax, select);
                var shiftedMin = sMin + ptr;
                var shiftedMax = sMax + ptr;
                var left = XAxis.GetCoordinate(xValues[(int)(shiftedMin)] as IComparable);
                var right = XAxis.GetCoordinate(xValues[(int)(shiftedMax)] as IComparable);
                using (XAxis.SuspendUpdates())
                {
                    XAxis.Zoom(left, right);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ZoomOut():" + ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// 大于0放大，小于0缩小；成功后重新适配Y轴
        /// </summary>
        public void Zoom(int value)
        {
            if (!ZoomEnabled)
            {
                return;
            }
            lock (_lock)
            {
                var xVisibleRange = XAxis?.VisibleRange;
                var renderableSeries = ParentSurface?.RenderableSeries.FirstOrDefault();
                // Without a visible range or at least one series there is nothing to measure, so
                // the call returns silently.
                if (xVisibleRange == null || renderableSeries == null)
                {
                    return;
                }
                // The point count of the first series is the upper bound that both zoom helpers
                // compare the range against.
                var valueCount = renderableSeries.DataSeries.XValues.Count;
                var zoomed = value > 0 ? ZoomIn(xVisibleRange, valueCount) : ZoomOut(xVisibleRange, valueCount);
                if (zoomed)
                {
                    ParentSurface.ZoomExtentsY();
                }
            }
        }
        /// <summary>
        /// 使用Y值跟踪鼠标
        /// </summary>
        /// <param name="time"></param>
        /// <param name="enabled"></param>
        private void EnableMouseMoveInfoModifier(DateTime time, bool enabled)
        {
            // Cursor positioning needs both the crosshair flag and enabled to be true; the time
            // argument is passed on, but SetCursorPositionCore reads _lastTime instead.
            if (!IsShowCrossHair)
            {
                return;
            }
            if (enabled == false)
            {
                return;
            }
            SetCursorPosition(time);
        }

        private void AddEventHandler()
        {
            //添加窗口拥有焦点,失去焦点事件
            if (_isRegisterEvent)
            {
                return;
            }
            FocusManager.AddGotFocusHandler(ParentSurface as DependencyObject, GetFocusEvent);
            FocusManager.AddLostFocusHandler(ParentSurface as DependencyObject, LostFocusEvent);
            var helper = ServiceManager.Instance.GetService<IHotKeyService>();
            if (helper != null)
            {
                // Removing before adding keeps a single subscription even if the service already
                // holds this handler.
                helper.PreviewKeyDown -= SciChart_PreviewKeyDown;
                helper.PreviewKeyDown += SciChart_PreviewKeyDown;
            }
            _isRegisterEvent = true;
        }

        private void GetFocusEvent(object sender, RoutedEventArgs e)
        {
            IsFocus = true;
        }
        private void LostFocusEvent(object sender, RoutedEventArgs e)
        {
            IsFocus = false;
        }
        void RemoveEventHandler()
        {
            FocusManager.RemoveGotFocusHandler(ParentSurface as DependencyObject, GetFocusEvent);
            FocusManager.RemoveLostFocusHandler(ParentSurface as DependencyObject, LostFocusEvent);
            var helper = ServiceManager.Instance.GetService<IHotKeyService>();
            if (helper != null)
            {
                helper.PreviewKeyDown -= SciChart_PreviewKeyDown;
            }
            _isRegisterEvent = false;
        }

        private void SciChart_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (ParentSurface == null)
            {
                return;
            }
            // The nearest ItemsControl above the chart counts as the hover area when the chart
            // itself lacks focus.
            var itemControl = (ParentSurface as SciStockChart)?.FindVisualParent<ItemsControl>();
            // A key is accepted only if the chart has focus, or the mouse is over that
            // ItemsControl; when focus is true, the second test short-circuits and never touches a
            // null itemControl.
            if (itemControl == null && IsFocus == false)
            {
                return;
            }
            if (IsFocus == false && itemControl.IsMouseOver == false)
            {
                return;
            }
            var window = sender as Window;
            // The hot-key service may raise events from other windows; only the application's main
            // window is acted on.
            if (window == null || window != Application.Current.MainWindow)
            {
                return;
            }
            if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.F6)
            {
                return;
            }
            if (e.Key == Key.Up)
            {
                Zoom(1);
            }
            else if (e.Key == Key.Down)
            {
                Zoom(-1);
            }
            // F6 passes the filter and is marked handled without any zoom.
            e.Handled = true;
            return;
        }

        /// <summary>
        /// Shrinks each side in proportion to its share of the span, so the anchor keeps its
        /// relative position. Example: min 100, max 200, centre 180 gives shares 0.2 and 0.8,
        /// shrinks 4 and 16, and a new range of 116..196 with 180 still at 80%.
        /// </summary>
        private bool ZoomIn(IRange xVisibleRange, double valueCount)
        {
            try
            {
                var zoomFraction = ZoomFraction;
                var max = Convert.ToInt32(xVisibleRange.Max);
                var min = Convert.ToInt32(xVisibleRange.Min);
                var diff = Convert.ToInt32(xVisibleRange.Diff);
                // Refuses once the visible span is below 20 points.
                if (diff < 20 || zoomFraction < 0.0)
                {
                    return false;
                }
                // Refuses when every point already fits inside the span.
                if (valueCount <= diff)
                {
                    return false;
                }
                var centre = _lastTime == null
                    ? diff / 2
                    : ParentSurface.RenderableSeries[0].DataSeries.XValues.IndexOf(_lastTime);
                var x = Math.Round(Math.Abs(max - centre) * 1.0 / diff, 2); //右侧占比
                var y = Math.Round(Math.Abs(min - centre) * 1.0 / diff, 2); //左侧占比
                var rightShrink = Convert.ToInt32(diff * zoomFraction * x);
                var leftShrink = Convert.ToInt32(diff * zoomFraction * y);
                var newMin = min + leftShrink;
                var newMax = max - rightShrink;
                xVisibleRange.SetMinMax(newMin, newMax);
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ZoomIn():" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Widens the range while its right edge is inside the data; otherwise it grows one end
        /// through XAxis.ZoomBy. It returns false only for a small series whose view already
        /// extends more than 50 past the last point.
        /// </summary>
        private bool ZoomOut(IRange xVisibleRange, int valueCount)
        {
            try
            {
                Logger.WriteLineError("ZoomOut");
                var max = Convert.ToInt32(xVisibleRange.Max);
                var min = Convert.ToInt32(xVisibleRange.Min);
                // Requests more data when at most UserCommon.MaMaxValue points lie outside the
                // visible span.
                if (valueCount - Convert.ToInt32(xVisibleRange.Diff) <= UserCommon.MaMaxValue)
                {
                    FrontRequestCommand?.Execute(null);
                }
                if (max < valueCount)
                {
                    long newMin, newMax;
                    // Spans under 400 grow by 3 points on each side. Larger spans scale the
                    // absolute bounds, so min 1000 and max 1500 become 950 and 1575; only the
                    // minimum is clamped at 0.
                    if (Convert.ToInt32(xVisibleRange.Diff) < 400)
                    {
                        newMin = min - 3;
                        newMax = max + 3;
                    }
                    else
                    {
                        newMin = (long)(min * 0.95);
                        newMax = (long)(max * 1.05);
                    }
                    if (newMin < 0)
                    {
                        newMin = 0;
                    }
                    xVisibleRange.SetMinMax(newMin, newMax);
                    return true;
                }
                else
                {
                    // With more than 120 points, ZoomFraction is applied to the minimum side only.
                    if (valueCount > 120)
                    {
                        XAxis.ZoomBy(ZoomFraction, 0);
                        return true;
                    }
                    else if (max - valueCount > 50)
                    {
                        return false;
                    }
                    else
                    {
                        // Small series grow on the maximum side, and the minimum is pinned back to
                        // 0.
                        XAxis.ZoomBy(0, ZoomFraction);
                        XAxis.VisibleRange.Min = 0;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ZoomOut():"+ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 设置鼠标自动定位
        /// </summary>
        /// <param name="time"></param>
        private void SetCursorPosition(DateTime time)
        {
            // Calling this again before the delay elapses replaces the pending action with the new
            // one.
            _cursorTimer.SetAction(SetCursorPositionCore, time).After(30).Go();
        }

        private void SetCursorPositionCore(DateTime time)
        {
            // Consumes _lastTime: it is read once and cleared, so later timer runs do nothing
            // until it is set again.
            if (!_lastTime.HasValue)
            {
                return;
            }
            time = _lastTime.Value;
            _lastTime = null;
            #region 选择第一个OhlcDataSeries
            var xDataSeries =
                ParentSurface?.RenderableSeries?.FirstOrDefault(x => x?.DataSeries is OhlcDataSeries<DateTime, double>);
            #endregion

            if (xDataSeries == null)
            {
                return;
            }

            var xIndex = 0;
            // If the time is not in the series, xIndex stays 0, so the Y value comes from the
            // first point while the X coordinate still comes from the time.
            var xValue = time;
            if (xDataSeries.DataSeries.XValues.Contains(xValue))
            {
                xIndex = xDataSeries.DataSeries.XValues.IndexOf(xValue);
                if (ParentSurface?.XAxis == null)
                {
                    return;
                }
                var indexMin = Convert.ToInt32(ParentSurface.XAxis.VisibleRange.Min);
                // Skips the move when the point has scrolled off the left of the view.
                if (xIndex < indexMin)
                {
                    return;
                }
            }
            if (xIndex >= xDataSeries.DataSeries.YValues.Count)
            {
                return;
            }
            var yValue = xDataSeries.DataSeries.YValues[xIndex] as IComparable;
            var widthXCoord = xDataSeries.XAxis.GetCoordinate(xValue);
            var widthYCoord = xDataSeries.YAxis.GetCoordinate(yValue);
            // PointToScreen needs a visual, so a series that is not a FrameworkElement stops the
            // move.
            var element = xDataSeries as FrameworkElement;
            if (element == null)
            {
                return;
            }
            var point = element.PointToScreen(new Point()
            {
                X = widthXCoord,
                Y = widthYCoord
            });
            InteropMethods.SetCursorPos((int)point.X, (int)point.Y);
        }

        /// <summary>
        /// Returns the shift that moves the window's centre onto x. A negative shift is limited to
        /// -sMin, so the shifted minimum stays at or above 0. A positive shift is capped so the
        /// window's maximum does not pass DataRange.Max; when it would, the method returns max -
        /// sMax instead.
        /// </summary>
        private double GetPtr(double vMin, double vMax, double sMin, double sMax, double x)
        {
            var ret = x - ((vMax + vMin) / 2);
            var fix = Math.Max(-sMin, ret);
            if (fix <= 0)
            {
                return fix;
            }
            if (XAxis?.DataRange == null)
            {
                return 0;
            }
            var max = XAxis.DataRange.Max.ToDouble();
            if (fix + sMax <= max)
            {
                return fix;
            }
            return max - sMax;
        }
    }
}
