// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System;
using System.Collections;
using System.Linq;
using SciChart.Core.Extensions;
using SciChart.Core.Framework;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.Axes
{
    /// <summary>
    /// An axis over the X values of the surface's first series: a value sits at its index, as the
    /// bars of a price chart do (a value not among them, or a surface without series, counts as the
    /// plain number). Nothing is drawn, so a coordinate is one unit per data step, counted from the
    /// start of the visible range.
    /// </summary>
    public class ChartAxis : IAxis
    {
        private readonly ISciChartSurface _categorySource;

        public ChartAxis(ISciChartSurface categorySource)
        {
            _categorySource = categorySource;
        }

        private IRange _visibleRange;

        /// <summary>
        /// Until set, the first series' data range, as a chart first shows all its data; taken, and then
        /// kept, on the first read that finds data.
        /// </summary>
        public IRange VisibleRange
        {
            get { return _visibleRange ?? (CategoryValues?.Count > 0 ? _visibleRange = DataRange : new DoubleRange(0, 0)); }
            set { _visibleRange = value; }
        }

        /// <summary>
        /// Over a series: its first to its last index. Without one the axis knows no data beyond
        /// what it shows, so this is a copy of the visible range.
        /// </summary>
        public IRange DataRange
        {
            get
            {
                var values = CategoryValues;
                if (values == null)
                {
                    return new DoubleRange(VisibleRange.Min.ToDouble(), VisibleRange.Max.ToDouble());
                }
                return new DoubleRange(0, Math.Max(values.Count - 1, 0));
            }
        }

        private IList CategoryValues
        {
            get { return _categorySource?.RenderableSeries.FirstOrDefault()?.DataSeries?.XValues; }
        }

        public double GetCoordinate(IComparable value)
        {
            return ToDataValue(value) - VisibleRange.Min.ToDouble();
        }

        public void Zoom(double fromCoord, double toCoord)
        {
            var min = VisibleRange.Min.ToDouble();
            VisibleRange = new DoubleRange(min + fromCoord, min + toCoord);
        }

        public void ZoomBy(double minFraction, double maxFraction)
        {
            var min = VisibleRange.Min.ToDouble();
            var max = VisibleRange.Max.ToDouble();
            var diff = max - min;
            VisibleRange = new DoubleRange(min - diff * minFraction, max + diff * maxFraction);
        }

        public IUpdateSuspender SuspendUpdates()
        {
            return new UpdateSuspender();
        }

        private double ToDataValue(IComparable value)
        {
            var values = CategoryValues;
            if (values != null)
            {
                var index = values.IndexOf(value);
                if (index >= 0)
                {
                    return index;
                }
            }
            return value.ToDouble();
        }
    }
}
