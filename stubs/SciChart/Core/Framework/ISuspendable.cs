// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.

namespace SciChart.Core.Framework
{
    /// <summary>
    /// Something whose updates can be held back while several changes are made.
    /// </summary>
    public interface ISuspendable
    {
        /// <summary>
        /// Holds back updates until the returned object is disposed.
        /// </summary>
        IUpdateSuspender SuspendUpdates();
    }
}
