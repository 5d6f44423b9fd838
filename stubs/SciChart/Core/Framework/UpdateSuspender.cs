// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.

namespace SciChart.Core.Framework
{
    /// <summary>
    /// Nothing is drawn, so there is no redraw to hold back or to run on Dispose.
    /// </summary>
    internal sealed class UpdateSuspender : IUpdateSuspender
    {
        public void Dispose()
        {
        }
    }
}
