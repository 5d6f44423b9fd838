/*
 * Builds the number buttons shared by the hour and minute pickers, and each button hands its own
 * text to the callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls.DatePicker
{
    /// <summary>
    /// 时间选择弹出的数字表格：00 到 count-1，点中一个即回调它的两位文本
    /// </summary>
    internal static class TimePartGrid
    {
        public static UniformGrid Create(int count, int columns, string current, Action<string> click)
        {
            var grid = new UniformGrid { Columns = columns, Background = SystemColors.WindowBrush };
            for (var i = 0; i < count; i++)
            {
                // Pads to two digits, so 7 becomes "07"; current is compared with this text, so a
                // current value of "7" is not bolded.
                var text = i.ToString().PadLeft(2, '0');
                var button = new Button
                {
                    Content = text,
                    Padding = new Thickness(4, 2, 4, 2),
                    // 当前值加粗
                    FontWeight = text == current ? FontWeights.Bold : FontWeights.Normal
                };
                // text is declared inside the loop, so each handler captures its own number.
                button.Click += (s, e) => click(text);
                grid.Children.Add(button);
            }
            return grid;
        }
    }
}
