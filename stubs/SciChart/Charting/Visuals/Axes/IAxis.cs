// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System;
using SciChart.Core.Framework;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.Axes
{
    public interface IAxis : ISuspendable
    {
        /// <summary>
        /// The part of the axis that is shown.
        /// </summary>
        IRange VisibleRange { get; }

        /// <summary>
        /// The span of the data on the axis.
        /// </summary>
        IRange DataRange { get; }

        /// <summary>
        /// Coordinate of a data value, measured from the start of the visible range.
        /// </summary>
        double GetCoordinate(IComparable value);

        /// <summary>
        /// Shows the part of the axis between two coordinates.
        /// </summary>
        void Zoom(double fromCoord, double toCoord);

        /// <summary>
        /// Widens the visible range by these shares of its width on the min and max side
        /// (negative shares narrow it).
        /// </summary>
        void ZoomBy(double minFraction, double maxFraction);
    }
}
