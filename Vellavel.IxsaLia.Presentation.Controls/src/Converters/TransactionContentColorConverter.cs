/*
 * Colours or cleans a signed value's text, depending on the converter parameter. A parameter
 * starting with "Color" gives a red resource brush for "+", a green one for "-", and otherwise
 * DefaultColor or the FontWhiteColor resource. Any other parameter strips sign characters from the
 * text, and no parameter returns the value unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Vellavel.IxsaLia.Presentation.Controls.Converters
{
    public class TransactionContentColorConverter : IValueConverter
    {
        /// <summary>
        /// Looked up once and cached statically for all instances. A lookup that found nothing
        /// stays null and is retried on the next call.
        /// </summary>
        private static SolidColorBrush RedColor;

        private static SolidColorBrush GreenColor;

        public SolidColorBrush DefaultColor { get; set; }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter != null)
            {
                if (parameter.ToString().StartsWith("Color"))
                {
                    if (value != null)
                    {
                        if (value.ToString().StartsWith("+"))
                        {
                            return RedColor ?? (RedColor = (SolidColorBrush)Application.Current.TryFindResource("RedForeground"));
                        }
                        else if (value.ToString().StartsWith("-"))
                        {
                            return GreenColor ?? (GreenColor = (SolidColorBrush)Application.Current.TryFindResource("GreenForeground"));
                        }
                    }
                    return DefaultColor ?? Application.Current.TryFindResource("FontWhiteColor");
                }
                else if (value != null)
                {
                    // Every "+" and "-" is removed, not only a leading one. Example: "+12.5" gives
                    // "12.5".
                    return value.ToString().Replace("+", "").Replace("-", "");
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
