/*
 * Shortens a numeric value into a display string using Chinese magnitude suffixes that match the
 * divisors in the code: 10^4, 10^8 and 10^12. Fewer decimals are used as the scaled number grows.
 * The single-value and multi-value converters run the same ladder. Null, DBNull and unparseable
 * values pass through unchanged, and a "--" flag replaces any number with "--". Neither converter
 * supports ConvertBack.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Vellavel.IxsaLia.Presentation.Controls.Converters
{
    public class DecimalToUnitStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == DBNull.Value || value == null)
                return value;
            // The text form is parsed with the current culture, so strings and any numeric type
            // are accepted. The culture argument is not used.
            if (!decimal.TryParse(value.ToString(), out decimal detail))
                return value;
            // The "--" check comes after parsing, so null or unparseable values are still returned
            // as they are.
            if (parameter != null)
            {
                string type = parameter as string;
                if (type != null && type == "--")
                    return "--";
            }

            decimal result = 0M;
            // The largest tier always uses three decimals. Example: 2,500,000,000,000 gives
            // "2.500万亿".
            if (detail >= 1000000000000M || detail <= -1000000000000M)
            {
                result = detail / 1000000000000M;
                return string.Format("{0:F3}万亿", result);
            }

            // Magnitudes here scale to between 1 and 10,000, so one of the four branches always
            // returns. Example: 1,234,567,890 scales to 12.3456789, giving "12.35亿".
            if (detail >= 100000000 || detail <= -100000000)
            {
                result = detail / 100000000;
                if ((result < 10 && result > 0) || (result > -10 && result < 0))
                {
                    return string.Format("{0:F3}亿", result);
                }
                if ((result >= 10 && result < 100) || (result <= -10 && result > -100))
                {
                    return string.Format("{0:F2}亿", result);
                }
                if ((result >= 100 && result < 1000) || (result <= -100 && result > -1000))
                {
                    return string.Format("{0:F1}亿", result);
                }
                if ((result >= 1000) || (result <= -1000))
                {
                    return string.Format("{0:F0}亿", result);
                }
            }
            // Same decimal ladder for the ten-thousand tier. Example: 56,789 scales to 5.6789,
            // giving "5.679万".
            if (detail >= 10000 || detail <= -10000)
            {
                result = detail / 10000;
                if ((result > 0 && result < 10) || (result < 0 && result > -10))
                {
                    return string.Format("{0:F3}万", result);
                }
                if ((result >= 10 && result < 100) || (result <= -10 && result > -100))
                {
                    return string.Format("{0:F2}万", result);
                }
                if ((result >= 100 && result < 1000) || (result <= -100 && result > -1000))
                {
                    return string.Format("{0:F1}万", result);
                }
                if ((result >= 1000) || (result <= -1000))
                {
                    return string.Format("{0:F0}万", result);
                }
            }
            // Bounds below 10,000 are strict, so exactly 1000, 100 and 10, and anything under 10
            // in magnitude, fall through to the final rounding.
            if ((detail < 10000 && detail > 1000) || (detail > -10000 && detail < -1000))
            {
                return string.Format("{0}", Math.Round(detail));
            }
            if ((detail < 1000 && detail > 100) || (detail < -100 && detail > -1000))
            {
                return string.Format("{0:F1}", detail);
            }
            if ((detail < 100 && detail > 10) || (detail < -10 && detail > -100))
            {
                return string.Format("{0:F2}", detail);
            }

            // Math.Round on a decimal rounds halves to even, so 2.5 shows as "2" and 3.5 as "4".
            return string.Format("{0}", Math.Round(detail));

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class DecimalToUnitStringMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty array returns Binding.DoNothing, leaving the target unchanged.
            if (values.Length < 1)
                return Binding.DoNothing;

            if (values[0] == DBNull.Value || values[0] == null)
                return values[0];
            if (!decimal.TryParse(values[0].ToString(), out decimal detail))
                return values[0];

            // The second binding value, if present, acts as the "--" flag that the single
            // converter takes from its parameter.
            string type = values?.Length > 1 && values[1] != null ? values[1].ToString() : null;
            if (type != null && type == "--")
                return "--";

            decimal result = 0M;
            if (detail >= 1000000000000M || detail <= -1000000000000M)
            {
                result = detail / 1000000000000M;
                return string.Format("{0:F3}万亿", result);
            }

            if (detail >= 100000000 || detail <= -100000000)
            {
                result = detail / 100000000;
                if ((result < 10 && result > 0) || (result > -10 && result < 0))
                {
                    return string.Format("{0:F3}亿", result);
                }
                if ((result >= 10 && result < 100) || (result <= -10 && result > -100))
                {
                    return string.Format("{0:F2}亿", result);
                }
                if ((result >= 100 && result < 1000) || (result <= -100 && result > -1000))
                {
                    return string.Format("{0:F1}亿", result);
                }
                if ((result >= 1000) || (result <= -1000))
                {
                    return string.Format("{0:F0}亿", result);
                }
            }
            if (detail >= 10000 || detail <= -10000)
            {
                result = detail / 10000;
                if ((result > 0 && result < 10) || (result < 0 && result > -10))
                {
                    return string.Format("{0:F3}万", result);
                }
                if ((result >= 10 && result < 100) || (result <= -10 && result > -100))
                {
                    return string.Format("{0:F2}万", result);
                }
                if ((result >= 100 && result < 1000) || (result <= -100 && result > -1000))
                {
                    return string.Format("{0:F1}万", result);
                }
                if ((result >= 1000) || (result <= -1000))
                {
                    return string.Format("{0:F0}万", result);
                }
            }
            if ((detail < 10000 && detail > 1000) || (detail > -10000 && detail < -1000))
            {
                return string.Format("{0}", Math.Round(detail));
            }
            if ((detail < 1000 && detail > 100) || (detail < -100 && detail > -1000))
            {
                return string.Format("{0:F1}", detail);
            }
            if ((detail < 100 && detail > 10) || (detail < -10 && detail > -100))
            {
                return string.Format("{0:F2}", detail);
            }

            return string.Format("{0}", Math.Round(detail));

        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
