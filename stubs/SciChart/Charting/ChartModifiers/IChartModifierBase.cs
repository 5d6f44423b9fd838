// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.

namespace SciChart.Charting.ChartModifiers
{
    /// <summary>
    /// Marks an object that reacts to input on a chart surface. Callers only pass it along.
    /// </summary>
    public interface IChartModifierBase
    {
    }
}
