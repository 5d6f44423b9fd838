// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System;
using System.Globalization;

namespace SciChart.Core.Extensions
{
    public static class NumberExtensions
    {
        public static bool IsNaN(this double value)
        {
            return double.IsNaN(value);
        }

        /// <summary>
        /// Numbers convert as they are; a DateTime or TimeSpan gives its ticks.
        /// </summary>
        public static double ToDouble(this IComparable value)
        {
            if (value is DateTime dateTime)
            {
                return dateTime.Ticks;
            }
            if (value is TimeSpan timeSpan)
            {
                return timeSpan.Ticks;
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
