// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    /// <summary>
    /// A series shown on a surface, with its data and the axes it is measured against.
    /// </summary>
    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; }

        IAxis XAxis { get; }

        IAxis YAxis { get; }
    }
}
