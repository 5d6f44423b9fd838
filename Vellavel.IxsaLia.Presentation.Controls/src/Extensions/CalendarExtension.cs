using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.Extensions
{
    /// <summary>
    ///     Defines a set of additional Attached, Dependency properties that are used by the Calendar
    /// </summary>
    public static class CalendarExtension
    {
        /// <summary>
        ///     Identifies the DisableWeekend dependency property.
        /// </summary>
        public static readonly DependencyProperty DisableWeekendProperty =
            DependencyProperty.RegisterAttached("DisableWeekend", typeof(bool), typeof(CalendarExtension),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        ///     Returns whether the weekend days should be disabled
        /// </summary>
        /// <param name="obj">The <see cref="DependencyObject" /> to get the property value for.</param>
        /// <returns>The property value</returns>
        public static bool GetDisableWeekend(Calendar obj)
        {
            // Attached only to Calendar; defaults to false.
            return (bool)obj.GetValue(DisableWeekendProperty);
        }

        /// <summary>
        ///     Sets whether the weekend days should be disabled
        /// </summary>
        /// <param name="obj">The <see cref="DependencyObject" /> to set the property value for.</param>
        /// <param name="value">The property value to set</param>
        public static void SetDisableWeekend(Calendar obj, bool value)
        {
            // This class only stores the flag. There is no change callback, so setting it does
            // nothing here by itself.
            obj.SetValue(DisableWeekendProperty, value);
        }
    }
}
