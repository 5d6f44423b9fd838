/*
 * Provides a popup date-and-time picker that hands its result back as a string through the
 * DateTimeOK callback. The constructor takes the caller's current text, the format and the bounds,
 * and uses the format to decide which time fields are shown. Hour, minute and second are held as
 * two-digit text in text blocks, which shared popup pickers fill in. On OK, or on a calendar click
 * in date-only formats, SetTimeText joins the calendar date with those fields and sends the
 * result. Closing sends the original text back unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Vellavel.IxsaLia.Core;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls.DatePicker
{
    /// <summary>
    /// 时间控件
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class DateTimeView : UserControl
    {
        /// <summary>
        /// Receives either the composed "yyyy/MM/dd HH:mm:ss" string or, on close, the untouched
        /// original text; nothing is sent while it is null.
        /// </summary>
        public Action<string> DateTimeOK;
        private readonly string _formerDateTimeStr = string.Empty;

        public DateTimeView()
        {
            InitializeComponent();

            Loaded += UserControl_Loaded;
        }

        public DateTimeView(string txt, string timeFormat, DateTime startValue, DateTime endValue)
            : this()
        {
            // Kept verbatim: it is parsed on load for the initial time and handed back unchanged
            // on close; empty text (a picker with no value yet) leaves the fields at 00.
            _formerDateTimeStr = txt;
            TimeFormat = timeFormat;
            StartValue = startValue;
            EndValue = endValue;

            // Only these four exact strings are recognised: date-only formats hide the whole time
            // panel, formats with seconds show every time field, and any other format keeps the
            // panel but collapses textBlockm and textBlockss.
            if (timeFormat == "yyyy-MM-dd" || timeFormat == "yyyy/MM/dd")
            {
                TimePanel.Visibility = Visibility.Collapsed;
            }
            else if (timeFormat == "yyyy-MM-dd HH:mm:ss" || timeFormat == "yyyy/MM/dd HH:mm:ss")
            {
                TimePanel.Visibility = Visibility.Visible;
                textBlockm.Visibility = Visibility.Visible;
                textBlockss.Visibility = Visibility.Visible;
            }
            else
            {
                TimePanel.Visibility = Visibility.Visible;
                textBlockm.Visibility = Visibility.Collapsed;
                textBlockss.Visibility = Visibility.Collapsed;
            }
        }

        #region properties
        public string TimeFormat { get; set; }

        public DateTime StartValue { get; set; }

        public DateTime EndValue { get; set; }
        #endregion

        #region Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Text that does not parse leaves the time blocks as they are, so the picker still
            // opens.
            if (!DateTime.TryParse(_formerDateTimeStr, out DateTime dt))
                return;
            textBlockhh.Text = dt.Hour.ToString().PadLeft(2, '0');
            textBlockmm.Text = dt.Minute.ToString().PadLeft(2, '0');
            textBlockss.Text = dt.Second.ToString().PadLeft(2, '0');
        }

        private void iBtnCloseView_Click(object sender, RoutedEventArgs e)
        {
            // Hands back the text it was opened with, so the caller can restore its previous value
            // instead of a new one.
            OnDateTimeContent(_formerDateTimeStr);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // With no selected date, today's date at midnight is used, and the time blocks still
            // supply the time of day.
            DateTime date = Convert.ToDateTime(CalDate.SelectedDate ?? DateTime.Now.Date);
            SetTimeText(date);
        }

        private void btnNow_Click(object sender, RoutedEventArgs e)
        {
            // Closes any hour, minute or second popup first, so it does not keep showing a value
            // that is about to be overwritten.
            PopChoice.IsOpen = false;

            // The button toggles on its own label: a 零点 label zeroes all three fields and switches
            // to 当前, and any other label fills in the current time and switches back to 零点, with a
            // matching background, so each click does the opposite of the one before.
            if (btnNow.Content.ToString().StartsWith("零点"))
            {
                textBlockhh.Text = "00";
                textBlockmm.Text = "00";
                textBlockss.Text = "00";
                btnNow.Content = "当前";
                btnNow.Background = Brushes.LightBlue;
            }
            else
            {
                DateTime dt = DateTime.Now;

                textBlockhh.Text = dt.Hour.ToString().PadLeft(2, '0');
                textBlockmm.Text = dt.Minute.ToString().PadLeft(2, '0');
                textBlockss.Text = dt.Second.ToString().PadLeft(2, '0');
                btnNow.Content = "零点";
                btnNow.Background = Brushes.LightGreen;

            }
        }
        #region 显示时间选择菜单
        /// <summary>
        /// Each picker handler reuses the single PopChoice popup: it closes it if open, builds a
        /// fresh picker seeded with the field's current text, has the picker's choice written into
        /// the field and close the popup, then reopens it with that picker as its child.
        /// </summary>
        private void textBlockhh_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (PopChoice.IsOpen)
            {
                PopChoice.IsOpen = false;
                Logger.WriteLineError("textBlockhh_PreviewMouseLeftButtonDown():IsOpen=false");
            }
            HourView hourView = new HourView(textBlockhh.Text);
            hourView.HourClick += (hourstr) =>
            {
                textBlockhh.Text = hourstr;
                PopChoice.IsOpen = false;
                Logger.WriteLineError("textBlockhh_PreviewMouseLeftButtonDown():IsOpen=false");
            };
            PopChoice.Child = hourView;
            PopChoice.IsOpen = true;
            Logger.WriteLineError("textBlockhh_PreviewMouseLeftButtonDown():IsOpen=true");
        }

        private void textBlockmm_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (PopChoice.IsOpen)
            {
                PopChoice.IsOpen = false;
            }
            // MinSexView serves both minutes and seconds; the handler only decides which text
            // block receives the chosen value.
            MinSexView minView = new MinSexView(textBlockmm.Text);
            minView.MinClick += (minStr) =>
            {
                textBlockmm.Text = minStr;
                PopChoice.IsOpen = false;
            };
            PopChoice.Child = minView;
            PopChoice.IsOpen = true;
        }

        private void textBlockss_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (PopChoice.IsOpen)
            {
                PopChoice.IsOpen = false;

            }
            MinSexView minView = new MinSexView(textBlockss.Text);
            minView.MinClick += (minStr) =>
            {
                textBlockss.Text = minStr;
                PopChoice.IsOpen = false;
            };
            PopChoice.Child = minView;
            PopChoice.IsOpen = true;
        }
        #endregion
        private void calDate_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse capture is released after a click on the calendar grid, so that the next click
            // elsewhere reaches its target instead of the calendar.
            if (Mouse.Captured is System.Windows.Controls.Primitives.CalendarItem)
            {
                Mouse.Capture(null);

                var c = sender as Calendar;
                if (c == null) return;
                if (c.SelectedDates == null)
                    return;
                // In date-only formats, picking a day sends the result at once; in other formats
                // the user still has to press OK, so the time can be set first.
                if (TimeFormat == "yyyy-MM-dd" || TimeFormat == "yyyy/MM/dd")
                {
                    DateTime date = Convert.ToDateTime(CalDate.SelectedDate ?? DateTime.Now.Date);
                    SetTimeText(date);
                }
            }
        }
        #endregion

        #region 输出日期时间字符串
        private void SetTimeText(DateTime date)
        {

            // Assumes every block holds numeric text: for example hours "09", minutes "05" and
            // seconds "00" give "09:05:00", which follows the date formatted as yyyy/MM/dd, and
            // Convert.ToDateTime throws if the text does not parse.
            string timeStr = textBlockhh.Text + ":" + textBlockmm.Text + ":" + textBlockss.Text;
            string dtstr = date.ToString("yyyy/MM/dd") + " " + timeStr;
            DateTime dt = Convert.ToDateTime(dtstr);
            // DateTime.MinValue counts as no upper bound; a later time is dropped without calling
            // DateTimeOK, so the picker stays open with the same values.
            if (EndValue != DateTime.MinValue)
            {
                if (dt > EndValue)
                {
                    return;
                }
            }
            // The composed string is sent rather than the parsed value, so the caller always gets
            // the yyyy/MM/dd HH:mm:ss layout, whatever TimeFormat is.
            OnDateTimeContent(dtstr);
        }

        protected void OnDateTimeContent(string dateTimeStr)
        {
            DateTimeOK?.Invoke(dateTimeStr);
        }

        #endregion

        /// <summary>
        /// The handlers for the button being released open the same pickers as the ones for the
        /// button being pressed, and each one replaces whatever popup the previous one opened.
        /// </summary>
        private void TextBlockhh_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PopChoice.IsOpen)
            {
                PopChoice.IsOpen = false;
            }

            HourView hourView = new HourView(textBlockhh.Text);
            hourView.HourClick += (hourstr) =>
            {
                textBlockhh.Text = hourstr;
                PopChoice.IsOpen = false;
            };
            PopChoice.Child = hourView;
            PopChoice.IsOpen = true;
        }

        private void TextBlockmm_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PopChoice.IsOpen)
            {
                PopChoice.IsOpen = false;
            }
            MinSexView minView = new MinSexView(textBlockmm.Text);
            minView.MinClick += (minStr) =>
            {
                textBlockmm.Text = minStr;
                PopChoice.IsOpen = false;
            };
            PopChoice.Child = minView;
            PopChoice.IsOpen = true;
        }

        private void TextBlockss_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PopChoice.IsOpen)
            {
                PopChoice.IsOpen = false;

            }
            MinSexView minView = new MinSexView(textBlockss.Text);
            minView.MinClick += (secStr) =>
            {
                textBlockss.Text = secStr;
                PopChoice.IsOpen = false;
            };
            PopChoice.Child = minView;
            PopChoice.IsOpen = true;
        }

        private void TextBlockmm_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PopChoice.IsOpen)
            {
                PopChoice.IsOpen = false;
            }
            MinSexView minView = new MinSexView(textBlockmm.Text);
            minView.MinClick += (minStr) =>
            {
                textBlockmm.Text = minStr;
                PopChoice.IsOpen = false;
            };
            PopChoice.Child = minView;
            PopChoice.IsOpen = true;
        }
    }
}
