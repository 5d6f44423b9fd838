using System.Windows.Controls;
using System.Windows.Data;

namespace Vellavel.IxsaLia.Infrastructure.Extensions
{
    public static class BoolToVisibilityConverterExtension
    {
        /// <summary>
        /// true ↔ Visible, false ↔ Collapsed, both ways.
        /// </summary>
        public static IValueConverter Converter { get; } = new BooleanToVisibilityConverter();
    }
}
