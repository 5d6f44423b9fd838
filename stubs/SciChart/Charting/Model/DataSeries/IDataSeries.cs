// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System.Collections;

namespace SciChart.Charting.Model.DataSeries
{
    /// <summary>
    /// The points of a series: XValues[i] pairs with YValues[i].
    /// </summary>
    public interface IDataSeries
    {
        IList XValues { get; }

        IList YValues { get; }
    }
}
