// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System.Windows;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    /// <summary>
    /// A price series a chart can declare: its bars, the chart's X axis (set when the series is added to a
    /// SciStockChart) and its own Y axis.
    /// </summary>
    public class CandlestickRenderableSeries : FrameworkElement, IRenderableSeries
    {
        public IDataSeries DataSeries { get; set; }

        public IAxis XAxis { get; internal set; }

        public IAxis YAxis { get; } = new ChartAxis(null) { VisibleRange = new DoubleRange(0, 0) };
    }
}
