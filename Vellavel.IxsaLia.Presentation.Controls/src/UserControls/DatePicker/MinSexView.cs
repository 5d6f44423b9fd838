/*
 * Shows 00 to 59 as buttons in ten columns and six rows, and passes the clicked two-digit text to
 * MinClick.
 */
using System;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls.DatePicker
{
    /// <summary>
    /// 选择分钟或秒（00-59），选中时触发 MinClick
    /// </summary>
    public class MinSexView : UserControl
    {
        public MinSexView(string currentValue)
        {
            Content = TimePartGrid.Create(60, 10, currentValue, value => MinClick?.Invoke(value));
        }

        public event Action<string> MinClick;
    }
}
