// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System;

namespace SciChart.Charting.ChartModifiers
{
    /// <summary>
    /// Input event handed to a chart modifier.
    /// </summary>
    public class ModifierEventArgsBase : EventArgs
    {
        /// <summary>
        /// Set by a modifier that has dealt with the event.
        /// </summary>
        public bool Handled { get; set; }
    }
}
