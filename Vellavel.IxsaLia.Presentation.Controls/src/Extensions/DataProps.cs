/*
 * Attached properties that let any DependencyObject carry a content object and a numeric
 * left/right pair, whose comparison is kept in an integer Trend property. Setting either side runs
 * a callback that reads the other side, compares the two with GetTrend and writes Trend through
 * SetCurrentValue, so the result updates the effective value without replacing the value source.
 * Both sides default to NaN, so Trend stays 0 until both have been given numbers. TrendString has
 * no callback, and nothing in this class links it to the other properties.
 */
using System.Windows;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;
using SciChart.Core.Extensions;

namespace Vellavel.IxsaLia.Presentation.Controls.Extensions
{
    public static class DataProps
    {
        /// <summary>
        /// Holds a reference to an IContent, null by default; no callback runs when it changes.
        /// </summary>
        public static readonly DependencyProperty ContractStockProperty = DependencyProperty.RegisterAttached(
            "ContractStock", typeof(IContent), typeof(DataProps), new PropertyMetadata(null));
        public static void SetContractStock(DependencyObject obj, IContent value)
        {
            obj.SetValue(ContractStockProperty, value);
        }
        public static IContent GetContractStock(DependencyObject obj)
        {
            return (IContent)obj.GetValue(ContractStockProperty);
        }
        /// <summary>
        /// 内部预算需要多预留一个值排序使用，左值
        /// 设置本属性外部应该调用 <see cref="TrendStringProperty"/>。
        /// </summary>
        public static readonly DependencyProperty TrendLeftValueProperty = DependencyProperty.RegisterAttached(
            "TrendLeftValue", typeof(double), typeof(DataProps), new PropertyMetadata(double.NaN, OnTrendLeftValueChanged));
        public static void SetTrendLeftValue(DependencyObject obj, double value)
        {
            obj.SetValue(TrendLeftValueProperty, value);
        }
        public static double GetTrendLeftValue(DependencyObject obj)
        {
            return (double)obj.GetValue(TrendLeftValueProperty);
        }
        /// <summary>
        /// Takes the new left value from the event arguments, because the callback can't assume the
        /// property has already been read back; the right side is read from the object.
        /// </summary>
        private static void OnTrendLeftValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var l = (double)e.NewValue;
            var r = GetTrendRightValue(d);
            var trend = GetTrend(l, r);
            d.SetCurrentValue(TrendProperty, trend);
        }
        /// <summary>
        /// 内部预算需要多预留一个值排序使用，右值
        /// 设置本属性外部应该调用 <see cref="TrendStringProperty"/>。
        /// </summary>
        public static readonly DependencyProperty TrendRightValueProperty = DependencyProperty.RegisterAttached(
            "TrendRightValue", typeof(double), typeof(DataProps), new PropertyMetadata(double.NaN, OnTrendRightValueChanged));
        public static void SetTrendRightValue(DependencyObject obj, double value)
        {
            obj.SetValue(TrendRightValueProperty, value);
        }
        public static double GetTrendRightValue(DependencyObject obj)
        {
            return (double)obj.GetValue(TrendRightValueProperty);
        }
        /// <summary>
        /// Mirrors the left callback: the new right value comes from the event arguments and the
        /// left side is read from the object, so setting the two sides in either order ends with
        /// the same Trend.
        /// </summary>
        private static void OnTrendRightValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var l = GetTrendLeftValue(d);
            var r = (double)e.NewValue;
            var trend = GetTrend(l, r);
            d.SetCurrentValue(TrendProperty, trend);
        }
        /// <summary>
        /// 内部预算需要多预留一个值排序使用
        /// 设置本属性外部应该调用 <see cref="TrendStringProperty"/>。
        /// </summary>
        public static readonly DependencyProperty TrendProperty = DependencyProperty.RegisterAttached(
            "Trend", typeof(int), typeof(DataProps), new PropertyMetadata(0));
        /// <summary>
        /// Trend can also be set directly, but the next change to either side recomputes it and
        /// overwrites that value.
        /// </summary>
        public static void SetTrend(DependencyObject obj, int value)
        {
            obj.SetValue(TrendProperty, value);
        }
        public static int GetTrend(DependencyObject obj)
        {
            return (int)obj.GetValue(TrendProperty);
        }
        /// <summary>
        /// Returns 0 when either side is NaN, so an unset side counts as no trend; otherwise
        /// double.CompareTo gives a positive number for left 3.5 and right 2.0, a negative one for
        /// the reverse, and 0 when they are equal.
        /// </summary>
        internal static int GetTrend(double left, double right)
        {
            if (left.IsNaN() || right.IsNaN())
                return 0;
            return left.CompareTo(right);
        }
        /// <summary>
        /// Defaults to an empty string rather than null; no callback is attached, so setting it
        /// recomputes nothing.
        /// </summary>
        public static readonly DependencyProperty TrendStringProperty =
            DependencyProperty.RegisterAttached("TrendString", typeof(string), typeof(DataProps)
                , new PropertyMetadata(string.Empty));

        public static void SetTrendString(DependencyObject obj, string value)
        {
            obj.SetValue(TrendStringProperty, value);
        }

        public static string GetTrendString(DependencyObject obj)
        {
            return (string)obj.GetValue(TrendStringProperty);
        }
    }
}
