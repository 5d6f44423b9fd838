// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.

namespace SciChart.Charting.ChartModifiers
{
    /// <summary>
    /// Base of the modifiers that zoom by a share of the visible range.
    /// </summary>
    public class RelativeZoomModifierBase : ChartModifierBase
    {
        /// <summary>
        /// Share of the visible range added or removed per zoom step; zero or below turns zooming off.
        /// </summary>
        public double GrowFactor { get; set; } = 0.1;
    }
}
