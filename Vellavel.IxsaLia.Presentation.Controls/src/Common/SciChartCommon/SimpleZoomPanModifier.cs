/*
 * A SciChart modifier that zooms a candlestick chart's X axis in steps from the Up and Down keys,
 * centred on a tracked bar time, and restores a saved width on Escape. OnAttached registers
 * surface focus handlers, a PreviewKeyDown handler on the hot-key service and a cursor-location
 * subscription; OnDetached removes them. Up and Down go through Zoom, which captures the default
 * range, calls ZoomIn or ZoomOut, refits Y and then schedules SetCursorPositionCore to publish the
 * cursor time. _lastTime is shared along this path: cursor events set it, the zoom steps use it as
 * the centre and may replace it, and the cursor step reads and clears it.
 */
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Infrastructure;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Infrastructure.Extensions;
using Vellavel.IxsaLia.Infrastructure.Interfaces.Services;
using Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.Trend;
using Vellavel.IxsaLia.Infrastructure.Utilities;
using Vellavel.IxsaLia.Presentation.ViewModels.Charts;
using Vellavel.IxsaLia.Presentation.ViewModels.Charts.KLine;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Visuals.TradeChart;
using SciChart.Core.Extensions;
using SciChart.Core.Framework;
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
    /// XAxis, ParentSurface and GrowFactor used below come from the SciChart modifier base classes.
    /// </summary>
    public class SimpleZoomPanModifier : RelativeZoomModifierBase
    {
        /// <summary>
        /// 为了解决把用户控件放到Dock中动态增加或减少而导致ZoomModifier里的事件无法被正常销毁。
        /// 这里用于控制只有增加事件一次。
        /// </summary>
        private bool _isRegisterEvent;
        /// <summary>
        /// Serialises Zoom calls so two key presses cannot interleave their reads and writes of the
        /// axis range and _lastTime.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Used to defer SetCursorPositionCore through After(30) after each successful zoom step.
        /// </summary>
        private readonly TimeInvokeMethod _cursorTimer = new TimeInvokeMethod(false);

        /// <summary>
        /// 切换股票时的索引
        /// </summary>
        private int _switchPtr;

        /// <summary>
        /// K线对应的时间
        /// </summary>
        private DateTime? _lastTime;

        /// <summary>
        /// The unzoomed X range that Escape restores. ResetZoom uses only its width, anchored to
        /// the data maximum.
        /// </summary>
        private IRange _defaultXVisibleRange;
        /// <summary>
        /// True after a successful zoom step and false again after ResetZoom. While it is true,
        /// Zoom does not recapture the default range.
        /// </summary>
        private bool _isZoom;

        /// <summary>
        /// Set by the surface focus handlers. The key handler ignores keys when this is false,
        /// unless the chart sits inside an ItemsControl.
        /// </summary>
        public static readonly DependencyProperty IsFocusProperty = DependencyProperty.Register("IsFocus", typeof(bool), typeof(SimpleZoomPanModifier), new PropertyMetadata(false));

        public static readonly DependencyProperty FrontRequestCommandProperty =
            DependencyProperty.Register("FrontRequestCommand", typeof(ICommand), typeof(SimpleZoomPanModifier), new PropertyMetadata(null));

        public static readonly DependencyProperty NeedFrontRequestProperty =
            DependencyProperty.Register("NeedFrontRequest", typeof(bool), typeof(SimpleZoomPanModifier), new PropertyMetadata(false));

        public static readonly DependencyProperty IsShowCrossHairProperty =
            DependencyProperty.Register("IsShowCrossHair", typeof(bool), typeof(SimpleZoomPanModifier), new PropertyMetadata(false));

        /// <summary>
        /// When false, Zoom returns at once, so Up and Down do nothing, though the keys are still
        /// marked handled.
        /// </summary>
        public static readonly DependencyProperty ZoomEnabledProperty =
            DependencyProperty.Register("ZoomEnabled", typeof(bool), typeof(SimpleZoomPanModifier), new PropertyMetadata(true));

        public bool IsFocus
        {
            get { return (bool)GetValue(IsFocusProperty); }
            set { SetValue(IsFocusProperty, value); }
        }

        public ICommand FrontRequestCommand
        {
            get { return (ICommand)GetValue(FrontRequestCommandProperty); }
            set { SetValue(FrontRequestCommandProperty, value); }
        }

        public bool NeedFrontRequest
        {
            get { return (bool)GetValue(NeedFrontRequestProperty); }
            set { SetValue(NeedFrontRequestProperty, value); }
        }

        /// <summary>
        /// 鼠标在MainChart上显示竖线
        /// </summary>
        public bool IsShowCrossHair
        {
            get { return (bool)GetValue(IsShowCrossHairProperty); }
            set { SetValue(IsShowCrossHairProperty, value); }
        }

        public bool ZoomEnabled
        {
            get { return (bool)GetValue(ZoomEnabledProperty); }
            set { SetValue(ZoomEnabledProperty, value); }
        }

        public override void OnAttached()
        {
            base.OnAttached();

            // With no DataContext at attach time nothing is registered, and the key handler never
            // runs for this instance.
            if (DataContext == null)
            {
                return;
            }

            // Handlers are wired only for the K-line and real-time price view models, matched by
            // type name.
            if (DataContext.GetType().Name == typeof(KLineChartViewModel).Name)
            {
                AddEventHandler();
            }
            else if (DataContext.GetType().Name == "RealTimePriceChartViewModel")
            {
                AddEventHandler();
            }
        }

        public override void OnDetached()
        {
            base.OnDetached();

            // RemoveEventHandler runs even if nothing was registered and clears _isRegisterEvent,
            // so a later attach can register again.
            RemoveEventHandler();
        }
        /// <summary>
        /// 鼠标滑轮上下
        /// </summary>
        /// <param name="e"></param>
        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            base.OnModifierMouseWheel(e);

            // Marking the event handled keeps the wheel from reaching other handlers. Integer
            // division turns a notch of 120 into 1, and a smaller delta such as 60 into 0.
            // Scrolling up (positive delta) lowers _switchPtr.
            e.Handled = true;
            var delta = e.Delta / 120;
            _switchPtr += -1 * delta;
            SwitchStock(_switchPtr);
        }

        private void SwitchStock(int ptr)
        {
            // The only call passes _switchPtr itself, so the two values match on that path.
            if (_switchPtr != ptr)
            {
                Logger.WriteLineError(string.Format("SwitchStock({0}) 切换股票时,切换的参数与实际不符(${1})", ptr, _switchPtr));
            }

            // A zero count, such as from a sub-notch delta, leaves nothing to reset.
            if (_switchPtr == 0)
            {
                return;
            }

            // The accumulated count is read and then reset to zero, so each wheel event starts
            // from zero; the wheel does not change the axis range.
            ptr = _switchPtr;
            _switchPtr = 0; // 恢复为0
        }


        /// <summary>
        /// k线放大
        /// </summary>
        /// <param name="rate"></param>
        private bool ZoomIn(int rate)
        {
            try
            {
                // Throws when _lastTime is null. The catch below logs this and returns false. Zoom
                // fills _lastTime before calling.
                var lastTime = _lastTime.Value;
                var xValues = ParentSurface.RenderableSeries[0].DataSeries.XValues;
                // The centre falls back in order: the tracked time, then the parent view model's
                // current time, then the last bar. If none is in the series, the step is refused.
                if (!xValues.Contains(lastTime))
                {
                    _lastTime = GetTime();
                    lastTime = _lastTime.Value;
                    if (!xValues.Contains(lastTime))
                    {
                        _lastTime = (DateTime)xValues[xValues.Count - 1];
                        lastTime = _lastTime.Value;
                    }

                    if (!xValues.Contains(lastTime))
                    {
                        return false;
                    }
                }
                if (XAxis == null)
                {
                    return false;
                }

                var visibleRange = XAxis.VisibleRange;
                var visibleRangeDiff = visibleRange.Diff.ToDouble();
                // A visible span under 30 units is treated as fully zoomed in, and the step is
                // refused.
                if (visibleRangeDiff < 30)
                {
                    return false;
                }
                var min = visibleRange.Min.ToDouble();
                var max = visibleRange.Max.ToDouble();
                // The bar index plus one is used as the centre position, so the tracked bar itself
                // stays inside the right edge.
                var index = xValues.IndexOf(lastTime) + 1;
                // The centre is clamped to the visible range, so a tracked bar off screen counts
                // as the nearer edge.
                var sidx = Math.Max(min, Math.Min(max, index)); // 找到中间位置
                // 中间位置到目前左边的缩放
                var vMin = 0.25 * (sidx - min);
                // 中间位置到目前右边的缩放
                var vMax = 0.25 * (max - sidx);
                // Each side shrinks by a quarter of its distance to the centre. Example: range
                // 0..100 with centre 80 gives vMin 20 and vMax 5, so sMin 20 and sMax 95. GetPtr
                // then adds 30 (80 minus the midpoint 50), giving vs 50 and ve 125.
                var sMin = min + vMin;
                var sMax = max - vMax;
                // GetPtr returns the shift that moves the narrowed window toward the centre
                // without passing the data's first or last index.
                var ptr = GetPtr(min, max, sMin, sMax, sidx);
                var vs = sMin + ptr;
                var ve = sMax + ptr;
                // vs and ve are truncated to bar indexes, and their pixel coordinates are passed
                // to XAxis.Zoom. With the example, bars 50 and 125 are used if the series has at
                // least 126 bars.
                var s = XAxis.GetCoordinate(xValues[(int)vs] as IComparable);
                // Past the last bar there is no coordinate to read, so e takes s and the fixed step
                // below runs.
                var e = ve <= xValues.Count - 1 ? XAxis.GetCoordinate(xValues[(int)ve] as IComparable) : s; // 横坐标转纵坐标
                // The pixel zoom runs only when the end bar exists and the two coordinates differ.
                // Otherwise the fixed ladder below sets the range directly.
                if (s != e && ve <= xValues.Count - 1)
                {
                    using (XAxis.SuspendUpdates())
                    {
                        XAxis.Zoom(s, e);
                    }
                }
                else
                {
                    // 放大最后一步
                    if (max == 120)
                    {
                        max = 60;
                    }
                    else if (max == 60)
                    {
                        max = 30;
                    }
                    else if (max <= 30)
                    {
                        max = xValues.Count;
                    }

                    // Fixed ladder: a maximum of 120 becomes 60, and 60 becomes 30. One of 30 or
                    // less becomes the full bar count, and any other value is kept. The range is
                    // always restarted at 0 and changed in place on the live VisibleRange.
                    XAxis.VisibleRange.SetMinMax(0, max);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("ZoomIn():" + e);
                return false;
            }
        }

        /// <summary>
        /// k线缩小
        /// </summary>
        /// <param name="rate"></param>
        private bool ZoomOut(int rate)
        {
            try
            {
                var lastTime = _lastTime.Value;
                // 这里所有数据均由ViewModel传递们过来，主Task线程，所以不需要加锁。
                var xValues = ParentSurface.RenderableSeries[0].DataSeries.XValues;
                // An empty series is refused here, before the last-bar fallback indexes into it.
                if (!xValues.Any())
                {
                    return false;
                }
                if (!xValues.Contains(lastTime))
                {
                    _lastTime = GetTime();
                    lastTime = _lastTime.Value;
                    if (!xValues.Contains(lastTime))
                    {
                        _lastTime = (DateTime)xValues[xValues.Count - 1];
                        lastTime = _lastTime.Value;
                    }

                    if (!xValues.Contains(lastTime))
                    {
                        return false;
                    }
                }
                if (XAxis == null)
                {
                    return false;
                }

                var visibleRange = XAxis.VisibleRange;
                var min = visibleRange.Min.ToDouble();
                var max = visibleRange.Max.ToDouble();
                var index = xValues.IndexOf(lastTime) + 1;
                // When the tracked bar is left of the right edge and the span already ends at the
                // parent's DisplayCount, the chart counts as fully zoomed out.
                if (index < max)
                {
                    var klineViewModel = DataContext as KLineChartViewModel;
                    if (klineViewModel != null && max == klineViewModel.Parent.DisplayCount)
                    {
                        return false; // 到顶
                    }
                }

                var sidx = Math.Max(min, Math.Min(max, index)); // 找到中间位置
                // 中间位置到目前左边的缩放
                var vMin = 0.25 * (sidx - min);
                // Each side grows by a quarter of its distance to the centre, clamped to 0 on the
                // left and to the axis data maximum on the right.
                var sMin = Math.Max(min - vMin, 0);
                // 中间位置到目前右边的缩放
                var vMax = 0.25 * (max - sidx);
                var dataRangeMax = XAxis.DataRange.Max.ToDouble();
                var sMax = Math.Min(max + vMax, dataRangeMax);//后面设置会用到这个最大值
                // Example: range 50..125, centre 80, data maximum 199. Then sMin is 42.5 and sMax
                // is 136.25. GetPtr returns -7.5 (80 minus the midpoint 87.5), so the new span
                // covers bars 35 to 128.
                var ptr = GetPtr(min, max, sMin, sMax, sidx);
                var vs = sMin + ptr;
                var ve = sMax + ptr;
                var klineViewModel2 = DataContext as KLineChartViewModel;

                //如果横坐标数据总数大于我们设置的显示总数，做处理超出部分不显示
                if (klineViewModel2 != null && xValues.Count >= klineViewModel2.Parent.DisplayCount)
                {
                    // Pixel zooming is used only for a K-line view whose series holds at least
                    // DisplayCount bars. Other views, including the real-time price view, always
                    // take the fixed ladder.
                    var s = XAxis.GetCoordinate(xValues[(int)vs] as IComparable);
                    var e = XAxis.GetCoordinate(xValues[(int)ve] as IComparable); // 横坐标转纵坐标

                    using (XAxis.SuspendUpdates())
                    {
                        XAxis.Zoom(s, e);
                    }
                }
                else
                {
                    // Fixed ladder for zooming out: a maximum under 30 becomes 30, one under 60
                    // becomes 60, and any other becomes 120, always starting at 0.
                    if (max < 30)
                    {
                        max = 30;
                    }
                    else if (max >= 30 && max < 60)
                    {
                        max = 60;
                    }
                    else if (max >= 60)
                    {
                        max = 120;
                    }
                    XAxis.VisibleRange.SetMinMax(0, max);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("ZoomOut():" + e);
                return false;
            }
        }

        /// <summary>
        /// 重置k线缩放,能缩放到最大
        /// </summary>
        private void ResetZoom()
        {
            // Does nothing until a zoom step has succeeded.
            if (_isZoom)
            {
                if (_defaultXVisibleRange != null)
                {
                    // 当缩放了,又没有动鼠标,这时将缩放还原
                    var xAxis = ParentSurface?.XAxis?.VisibleRange;
                    if (xAxis == null)
                    {
                        return;
                    }
                    var xAxisDataRange = ParentSurface?.XAxis?.DataRange?.AsDoubleRange();
                    if (xAxisDataRange != null)
                    {
                        using (ParentSurface.SuspendUpdates())
                        {
                            // Keeps the default width but ends it at the data maximum. Example: a
                            // width of 75 and a maximum of 199 give 124..199. A width larger than
                            // the maximum clamps the start to 0.
                            var s = xAxisDataRange.Max - Convert.ToInt32(_defaultXVisibleRange.Diff);
                            if (s < 0)
                            {
                                s = 0;
                            }
                            xAxis.SetMinMax(s, xAxisDataRange.Max);
                        }
                    }

                    // After the X reset, Y is refitted and the zoom flag cleared, so the next zoom
                    // captures a fresh default range.
                    ParentSurface.ZoomExtentsY();
                    SetZoomPanStatus(false);
                }
                else
                {
                    // With no saved range, this stores the axis's current range object itself, not
                    // a copy as SetDefaultXRange makes.
                    _defaultXVisibleRange = ParentSurface?.XAxis?.VisibleRange;
                }
            }
        }

        /// <summary>
        /// 初始化时设定默认的XRange
        /// </summary>
        /// <param name="defaultRange"></param>
        private void SetDefaultXRange(IRange defaultRange)
        {
            // The default is captured only while the view is unzoomed. This keeps a zoomed range
            // from overwriting the view that Escape returns to.
            // A copy is kept, because the zoom steps change the live range in place.
            if (!_isZoom)
            {
                // A null range is stored as null, and ResetZoom then captures the live range on
                // the next Escape.
                _defaultXVisibleRange = defaultRange == null ? null : new DoubleRange(defaultRange.Min.ToDouble(), defaultRange.Max.ToDouble());
            }
        }

        /// <summary>
        /// 当用户手动缩放后,设定缩放的状态
        /// </summary>
        /// <param name="isZoom"></param>
        private void SetZoomPanStatus(bool isZoom)
        {
            _isZoom = isZoom;
        }

        /// <summary>
        /// 设置缩放参数
        /// </summary>
        /// <param name="value">大于0表示k线放大，小于0表示k线缩小</param>
        protected void Zoom(int value)
        {
            // Checked before taking the lock, so a disabled modifier never blocks on it.
            if (!ZoomEnabled)
            {
                return;
            }
            lock (_lock)
            {
                try
                {
                    if (GrowFactor <= 0)
                    {
                        return;
                    }

                    // 获取最后一个日期（这是可见区域的最后一根）
                    var lastTime = _lastTime ?? (_lastTime = GetTime());
                    // 获取渲染图表
                    var renderableSeries = ParentSurface.RenderableSeries.FirstOrDefault();
                    // 获取图表轴
                    if (ParentSurface?.XAxis == null)
                    {
                        return;
                    }
                    var visibleRange = ParentSurface.XAxis.VisibleRange;
                    // The default is captured before ZoomIn or ZoomOut change the range, so Escape
                    // can return to the width seen before the first step.
                    if (!_isZoom)
                    {
                        SetDefaultXRange(visibleRange);
                    }

                    if (renderableSeries == null || visibleRange == null)
                    {
                        return;
                    }

                    // A positive value zooms in and any other value zooms out. A refused step
                    // returns early and leaves the zoom flag, Y range and cursor unchanged.
                    if (value > 0)
                    {
                        if (!ZoomIn(value))
                        {
                            return;
                        }
                    }
                    else if (!ZoomOut(-value))
                    {
                        return;
                    }
                    // Only a successful step marks the chart as zoomed, refits Y to the new X span
                    // and schedules the cursor update.
                    SetZoomPanStatus(true);
                    ParentSurface.ZoomExtentsY(); // 对缩放后的y轴进行调整
                    EnableMouseMoveInfoModifier(lastTime.Value, true);
                }
                catch (Exception e)
                {
                    Logger.WriteLineError(e.ToString());
                }
            }
        }

        /// <summary>
        /// 重置横坐标
        /// </summary>
        private void ResetXRange()
        {
            var klineViewModel = DataContext as KLineChartViewModel;
            if (klineViewModel != null)
            {
                klineViewModel.ReSetAfterZoomOrMoveCursor();
            }
        }

        /// <summary>
        /// 获取时间
        /// </summary>
        /// <returns></returns>
        private DateTime GetTime()
        {
            // Throws if the surface's DataContext is not a KLineChartViewModel or its Parent is
            // not the K-line group type; each caller runs it inside a try block that logs.
            return ((ChartGroupBaseViewModel<BaseKLineBar, KLineChartViewModel>)((ParentSurface as FrameworkElement).DataContext as KLineChartViewModel).Parent).CurrentDateTime;
        }

        /// <summary>
        /// 当通过键盘或鼠标点击时，生成竖直的线来定位最新的key
        /// </summary>
        /// <param name="time"></param>
        /// <param name="enabled"></param>
        private void EnableMouseMoveInfoModifier(DateTime time, bool enabled)
        {
            // Zoom always passes true, so the cursor update is always scheduled after a successful
            // step.
            if (!enabled)
            {
                return;
            }
            SetCursorPosition(time);
        }

        private void AddEventHandler()
        {
            // Guards against registering twice when the control is re-attached without a detach in
            // between.
            if (_isRegisterEvent)
            {
                return;
            }

            FocusManager.AddGotFocusHandler((DependencyObject)ParentSurface, OnParentSurfaceGotFocus);
            FocusManager.AddLostFocusHandler((DependencyObject)ParentSurface, OnParentSurfaceLostFocus);

            var hotkeyService = ServiceManager.Instance.GetService<IHotKeyService>();
            if (hotkeyService != null)
            {
                // Removing before adding keeps at most one subscription, even if the flag was
                // reset while a handler was still attached.
                hotkeyService.PreviewKeyDown -= SciChart_PreviewKeyDown;
                hotkeyService.PreviewKeyDown += SciChart_PreviewKeyDown;
            }

            // Unsubscribing first keeps OnCursorLocationUpdated from being subscribed twice.
            EventAggregator.Instance.GetEvent<CursorLocationUpdatedEvent>().Unsubscribe(OnCursorLocationUpdated);
            EventAggregator.Instance.GetEvent<CursorLocationUpdatedEvent>().Subscribe(OnCursorLocationUpdated);
            _isRegisterEvent = true;
        }

        private void RemoveEventHandler()
        {
            FocusManager.RemoveGotFocusHandler((DependencyObject)ParentSurface, OnParentSurfaceGotFocus);
            FocusManager.RemoveLostFocusHandler((DependencyObject)ParentSurface, OnParentSurfaceLostFocus);

            var hotkeyService = ServiceManager.Instance.GetService<IHotKeyService>();
            if (hotkeyService != null)
            {
                hotkeyService.PreviewKeyDown -= SciChart_PreviewKeyDown;
            }

            EventAggregator.Instance.GetEvent<CursorLocationUpdatedEvent>().Unsubscribe(OnCursorLocationUpdated);
            _isRegisterEvent = false;
        }

        private void OnParentSurfaceGotFocus(object sender, RoutedEventArgs e)
        {
            IsFocus = true;
        }

        private void OnParentSurfaceLostFocus(object sender, RoutedEventArgs e)
        {
            IsFocus = false;
        }

        /// <summary>
        /// 减预览Key
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SciChart_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (ParentSurface == null)
            {
                return;
            }
            // Charts hosted in an ItemsControl react to keys without having focus. Others need
            // IsFocus.
            var ctrl = (ParentSurface as SciStockChart).FindVisualParent<ItemsControl>();
            if (ctrl == null && !IsFocus)
            {
                return;
            }
            var mainwindow = sender as Window;
            // Only key presses routed from the application's main window are handled, so keys in
            // other windows do not zoom this chart.
            if (mainwindow == null || mainwindow != Application.Current.MainWindow)
            {
                return;
            }

            // Only Up, Down and Escape are consumed. Other keys pass through unhandled.
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Escape)
            {
                if (!IsFocus && ctrl == null)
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
                else if (e.Key == Key.Escape)
                {
                    ResetZoom();
                }
                e.Handled = true;
            }
        }

        private void SetCursorPosition(DateTime time)
        {
            // Each call schedules SetCursorPositionCore through the shared timer after After(30).
            _cursorTimer.SetAction<DateTime>((t) =>
            {
                SetCursorPositionCore(t);
            }, time).After(30).Go();
        }
        private void SetCursorPositionCore(DateTime time)
        {
            // A cleared _lastTime means an earlier deferred call already consumed it, so nothing
            // is published.
            if (!_lastTime.HasValue)
            {
                return;
            }
            // The argument is replaced by the current _lastTime, which ZoomIn or ZoomOut may have
            // moved to another bar. Clearing it makes the next zoom re-read the time from GetTime
            // or a cursor event.
            time = _lastTime.Value;
            _lastTime = null;
            var renderableSeries = ParentSurface?.RenderableSeries?.FirstOrDefault();
            if (renderableSeries == null)
            {
                return;
            }
            var index = 0;
            var newTime = time;
            // A time not in the series leaves index 0. A time found left of the visible start
            // publishes nothing, because that bar is off screen.
            if (renderableSeries.DataSeries.XValues.Contains(newTime))
            {
                index = (int)renderableSeries.DataSeries.XValues.IndexOf(newTime);
                if (ParentSurface?.XAxis == null)
                {
                    return;
                }
                var begin = Convert.ToInt32(ParentSurface.XAxis.VisibleRange.Min);
                if (index < begin)
                {
                    return;
                }
            }
            // Publishing also requires the series to be a FrameworkElement.
            if (index < renderableSeries.DataSeries.YValues.Count)
            {
                if (!(renderableSeries is FrameworkElement))
                {
                    return;
                }

                // With the crosshair shown, the tracked time is published. Otherwise the last
                // bar's time is published and kept as _lastTime for the next zoom.
                if (IsShowCrossHair)
                {
                    EventAggregator.Instance.GetEvent<CursorXUpdatedEvent>().Publish(new ZoomXCursorInfo(time, IsShowCrossHair));
                }
                else
                {
                    var xValues = ParentSurface.RenderableSeries[0].DataSeries.XValues;
                    _lastTime = (DateTime)xValues[xValues.Count - 1];
                    time = _lastTime.Value;
                    EventAggregator.Instance.GetEvent<CursorXUpdatedEvent>().Publish(new ZoomXCursorInfo(time, IsShowCrossHair));
                }
            }
        }

        private void OnCursorLocationUpdated(CursorLocationArgs args)
        {
            // The latest cursor date becomes the centre for the next zoom step.
            _lastTime = args.Date;
        }

        private double GetPtr(double vMin, double vMax, double sMin, double sMax, double x)
        {
            // The first two arguments are the current visible min and max. The shift is the
            // centre's distance from their midpoint, floored at -sMin so the window start never
            // drops below 0.
            var difference = x - (vMax + vMin) / 2;
            var r = Math.Max(-sMin, difference);
            // Leftward shifts and zero return here without the right-edge check.
            if (r <= 0)
            {
                return r;
            }
            if (XAxis?.DataRange == null)
            {
                // With no data range to check against, a rightward shift is dropped.
                return 0;
            }
            var dataRangeMax = XAxis.DataRange.Max.ToDouble();
            // A rightward shift is cut so the window end lands exactly on the data maximum.
            // Example: sMax 95, shift 30 and a data maximum of 110 give 15.
            return r + sMax > dataRangeMax ? dataRangeMax - sMax : r;
        }
    }
}
