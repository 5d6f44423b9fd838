// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System;
using SciChart.Core.Extensions;

namespace SciChart.Data.Model
{
    /// <summary>
    /// A span of double values.
    /// </summary>
    public class DoubleRange : IRange
    {
        public DoubleRange(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; set; }

        public double Max { get; set; }

        public double Diff
        {
            get { return Max - Min; }
        }

        IComparable IRange.Min
        {
            get { return Min; }
            set { Min = value.ToDouble(); }
        }

        IComparable IRange.Max
        {
            get { return Max; }
        }

        IComparable IRange.Diff
        {
            get { return Diff; }
        }

        public IRange SetMinMax(double min, double max)
        {
            Min = min;
            Max = max;
            return this;
        }

        public DoubleRange AsDoubleRange()
        {
            return this;
        }
    }
}
