using System;

namespace Vellavel.IxsaLia.Infrastructure.Extensions
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// Zero within rounding error (ten times the double epsilon, as WPF's layout compares).
        /// </summary>
        public static bool IsZero(this double value)
        {
            return Math.Abs(value) < 10.0 * 2.2204460492503131e-16;
        }
    }
}
