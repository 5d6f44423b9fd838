/*
 * Tests a non-generic sequence for at least one item by advancing its enumerator once.
 */
using System.Collections;

namespace Vellavel.IxsaLia.Infrastructure.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Any() for non-generic sequences (ItemCollection, IList).
        /// </summary>
        public static bool Any(this IEnumerable source)
        {
            var enumerator = source.GetEnumerator();
            // The finally disposes the enumerator when it is disposable, as foreach would; a null
            // source throws NullReferenceException.
            try
            {
                return enumerator.MoveNext();
            }
            finally
            {
                (enumerator as System.IDisposable)?.Dispose();
            }
        }
    }
}
