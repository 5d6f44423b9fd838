/*
 * Picks a foreground resource from a selection flag: only a boxed true gets the highlight, null or
 * any other value gets the normal colour, and a missing key gives null.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Vellavel.IxsaLia.Presentation.Controls.Converters
{
    public partial class UserSelectionForegroundConvert
    {
        /// <summary>
        /// 自选股（值为 true）用高亮色 TextForegroundHighLight1，其余用 FontWhiteColor
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Application.Current.TryFindResource(value is true ? "TextForegroundHighLight1" : "FontWhiteColor");
        }
    }
}
