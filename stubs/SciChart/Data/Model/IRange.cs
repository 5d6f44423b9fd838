// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System;

namespace SciChart.Data.Model
{
    /// <summary>
    /// A span of axis values.
    /// </summary>
    public interface IRange
    {
        IComparable Min { get; set; }

        IComparable Max { get; }

        /// <summary>
        /// Max minus Min.
        /// </summary>
        IComparable Diff { get; }

        /// <summary>
        /// Changes this range in place and returns it.
        /// </summary>
        IRange SetMinMax(double min, double max);

        DoubleRange AsDoubleRange();
    }
}
