// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Extensions;
using SciChart.Core.Framework;
using SciChart.Core.Utility.Mouse;

namespace SciChart.Charting.Visuals.TradeChart
{
    /// <summary>
    /// A price chart: series over an X axis that places bars by index.
    /// </summary>
    public class SciStockChart : Control, ISciChartSurface
    {
        public SciStockChart()
        {
            XAxis = new ChartAxis(this);
            // A series added to the chart is measured against the chart's X axis.
            RenderableSeries.CollectionChanged += (sender, e) =>
            {
                foreach (var series in e.NewItems?.OfType<CandlestickRenderableSeries>() ?? Enumerable.Empty<CandlestickRenderableSeries>())
                {
                    series.XAxis = XAxis;
                }
            };
            // Once loaded, the modifier gets the chart's DataContext and the chart as its surface (so it
            // attaches); unloaded, it detaches.
            Loaded += (sender, e) =>
            {
                if (ChartModifier != null)
                {
                    ChartModifier.DataContext = DataContext;
                    ChartModifier.ParentSurface = this;
                }
            };
            Unloaded += (sender, e) =>
            {
                if (ChartModifier != null)
                {
                    ChartModifier.ParentSurface = null;
                }
            };
        }

        public ObservableCollection<IRenderableSeries> RenderableSeries { get; } = new ObservableCollection<IRenderableSeries>();

        /// <summary>
        /// The modifier that reacts to input on this chart.
        /// </summary>
        public ChartModifierBase ChartModifier { get; set; }

        public IAxis XAxis { get; }

        /// <summary>
        /// Sets each series' Y axis to the lowest and highest Y value of the bars inside the
        /// visible X range. A series without a Y axis or without values there is left alone.
        /// </summary>
        public void ZoomExtentsY()
        {
            var first = Math.Max(0, (int)Math.Ceiling(XAxis.VisibleRange.Min.ToDouble()));
            var last = (int)Math.Floor(XAxis.VisibleRange.Max.ToDouble());
            foreach (var series in RenderableSeries)
            {
                IList yValues = series?.DataSeries?.YValues;
                if (series?.YAxis == null || yValues == null)
                {
                    continue;
                }
                var low = double.MaxValue;
                var high = double.MinValue;
                for (var i = first; i <= last && i < yValues.Count; i++)
                {
                    var y = yValues[i] is IComparable value ? value.ToDouble() : double.NaN;
                    if (!y.IsNaN())
                    {
                        low = Math.Min(low, y);
                        high = Math.Max(high, y);
                    }
                }
                if (low <= high)
                {
                    series.YAxis.VisibleRange.SetMinMax(low, high);
                }
            }
        }

        /// <summary>
        /// The wheel goes to the modifier with its delta.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (ChartModifier != null)
            {
                var args = new ModifierMouseArgs(e.Delta);
                ChartModifier.OnModifierMouseWheel(args);
                e.Handled = args.Handled;
            }
        }

        public IUpdateSuspender SuspendUpdates()
        {
            return new UpdateSuspender();
        }
    }
}
