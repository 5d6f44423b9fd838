using System.Windows.Input;

namespace Vellavel.IxsaLia.Infrastructure.Extensions
{
    public static class KeyEventArgsExtensions
    {
        /// <summary>
        /// Whether the pressed key is this one; with Alt held (Key.System) the real key is compared.
        /// </summary>
        public static bool IsThisKey(this KeyEventArgs e, Key key)
        {
            return (e.Key == Key.System ? e.SystemKey : e.Key) == key;
        }
    }
}
