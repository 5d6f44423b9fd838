// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using SciChart.Charting.ChartModifiers;

namespace SciChart.Core.Utility.Mouse
{
    /// <summary>
    /// Mouse wheel input handed to a chart modifier.
    /// </summary>
    public class ModifierMouseArgs : ModifierEventArgsBase
    {
        public ModifierMouseArgs(int delta)
        {
            Delta = delta;
        }

        /// <summary>
        /// Wheel turn; one standard notch is 120.
        /// </summary>
        public int Delta { get; }
    }
}
