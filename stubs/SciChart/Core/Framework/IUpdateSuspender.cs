// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System;

namespace SciChart.Core.Framework
{
    /// <summary>
    /// Ends a suspension of updates when disposed.
    /// </summary>
    public interface IUpdateSuspender : IDisposable
    {
    }
}
