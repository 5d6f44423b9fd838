/*
 * Supplies the reverse conversion for this partial converter, which hands the value back
 * unchanged.
 */
using System;
using System.Windows.Data;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;

namespace Vellavel.IxsaLia.Presentation.Controls.Converters
{
    public partial class UserSelectionForegroundConvert : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
