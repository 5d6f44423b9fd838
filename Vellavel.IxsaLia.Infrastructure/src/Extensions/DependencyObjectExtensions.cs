using System.Windows;
using Vellavel.IxsaLia.Infrastructure.Utilities;

namespace Vellavel.IxsaLia.Infrastructure.Extensions
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// The nearest ancestor of type T, or null (see <see cref="Utility.FindParent{T}"/>).
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            return Utility.FindParent<T>(child);
        }
    }
}
