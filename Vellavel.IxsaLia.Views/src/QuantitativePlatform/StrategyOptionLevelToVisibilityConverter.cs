/*
 * Multi-value converter that turns a level number and a bool flag into a Visibility. It also
 * serves as its own markup extension, so XAML can use it inline and every use gets the one shared
 * instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    /// <summary>
    /// 根据层级（StairViewLevel）+ 是否主表（StrategyIsMaster）计算信号卖出按钮可见性：
    /// - 传入两个绑定值：[0] StrategyStairViewLevel，[1] StrategyIsMaster；
    /// - level &lt; 2 → Visible；
    /// - level &gt;= 2 且 IsMaster == true → Visible；
    /// - 否则 → Collapsed。
    /// </summary>
    public class StrategyOptionLevelToVisibilityConverter : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Created on first access and returned by every ProvideValue call.
        /// </summary>
        private static StrategyOptionLevelToVisibilityConverter _instance;
        public static StrategyOptionLevelToVisibilityConverter Instance =>
            _instance ?? (_instance = new StrategyOptionLevelToVisibilityConverter());

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing, null or unparsable level becomes 0 and therefore shows the button. For
            // example, a string "3" parses to 3, and the result then depends on the flag.
            int level = ToInt(values, 0);
            // Anything that is not a bool, such as null or an unset binding value, counts as
            // false, so levels of 2 and above collapse.
            bool isMaster = (values != null && values.Length > 1 && values[1] is bool b) ? b : false;

            if (level < 2)
            {
                return Visibility.Visible;             // 根策略：直显
            }
            return isMaster ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing as object[];
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        #region Helpers
        private static int ToInt(object[] values, int index)
        {
            if (values == null || values.Length <= index || values[index] == null) return 0;

            if (values[index] is int i) return i;
            // Other types are parsed through their text. A long 5 becomes "5" and then 5, while
            // 2.5 fails to parse and yields 0.
            if (int.TryParse(values[index].ToString(), out var v)) return v;
            return 0;
        }
        #endregion
    }
}
