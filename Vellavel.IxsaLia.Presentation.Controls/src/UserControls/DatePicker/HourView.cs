/*
 * Shows hours 00 to 23 as buttons in six columns and four rows, and passes the clicked two-digit
 * text to HourClick.
 */
using System;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls.DatePicker
{
    /// <summary>
    /// 选择小时（00-23），选中时触发 HourClick
    /// </summary>
    public class HourView : UserControl
    {
        public HourView(string currentHour)
        {
            Content = TimePartGrid.Create(24, 6, currentHour, hour => HourClick?.Invoke(hour));
        }

        public event Action<string> HourClick;
    }
}
