// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System.Collections.ObjectModel;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Framework;

namespace SciChart.Charting.Visuals
{
    /// <summary>
    /// A chart surface: its series and its X axis.
    /// </summary>
    public interface ISciChartSurface : ISuspendable
    {
        ObservableCollection<IRenderableSeries> RenderableSeries { get; }

        IAxis XAxis { get; }

        /// <summary>
        /// Fits each series' Y axis to the values inside the visible X range.
        /// </summary>
        void ZoomExtentsY();
    }
}
