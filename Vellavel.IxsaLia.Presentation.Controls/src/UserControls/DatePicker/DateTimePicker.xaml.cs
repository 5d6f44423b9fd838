/*
 * Shows a date-time as text in TimeTxtBlock and lets the user pick a new one in a popup. Clicking
 * the button builds a fresh DateTimeView from the displayed text, TimeFormat and the
 * StartValue/EndValue range. The string that view hands back is parsed into TimeValue, whose
 * change callback rewrites the text with TimeFormat. On load, a set StartValue supplies the
 * initial text, and the border brush follows whether the popup is open.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls.DatePicker
{
    /// <summary>
    /// DateTimePicker.xaml 的交互逻辑
    /// </summary>
    public partial class DateTimePicker
    {
        /// <summary>
        /// Static, so it is read once for the type: every picker shares the same default moment
        /// rather than its own creation time.
        /// </summary>
        private static readonly DateTime DefaultTimeValue = DateTime.Now;

       

        /// <summary>
        /// No default is given, so TimeFormat starts null and DateTime.ToString(null) falls back to
        /// the culture's general format.
        /// </summary>
        private static readonly DependencyProperty TimeFormatProperty = DependencyProperty.Register(nameof(TimeFormat),
            typeof(string), typeof(DateTimePicker));

        /// <summary>
        /// The callback only runs when the value actually changes, so the default alone never
        /// writes anything into TimeTxtBlock.
        /// </summary>
        private static readonly DependencyProperty TimeValueProperty = DependencyProperty.Register(nameof(TimeValue), typeof(DateTime),
            typeof(DateTimePicker), new PropertyMetadata(DefaultTimeValue, OnTimeValueChanged));

        /// <summary>
        /// MinValue is the "not set" marker that UserControl_Loaded checks.
        /// </summary>
        private static readonly DependencyProperty StartValueProperty = DependencyProperty.Register(nameof(StartValue), typeof(DateTime),
            typeof(DateTimePicker), new PropertyMetadata(System.DateTime.MinValue));

        private static readonly DependencyProperty EndValueProperty = DependencyProperty.Register(nameof(EndValue), typeof(DateTime),
            typeof(DateTimePicker), new PropertyMetadata(System.DateTime.MinValue));

        public DateTimePicker()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }
        public DateTimePicker(string txt)
        :this()
        {
          
        }

        private void iconButton1_Click(object sender, RoutedEventArgs e)
        {
            if (PopChoice.IsOpen)
            {
                PopChoice.IsOpen = false;
            }
            // Seeded with the displayed text rather than TimeValue.
            var dttime = new DateTimeView(TimeTxtBlock.Text, TimeFormat,StartValue,EndValue);
            dttime.DateTimeOK += dateTimeStr =>
            {
                // Parsed with the current culture; the empty text that closing hands back when no
                // value was set leaves TimeValue unchanged.
                if (DateTime.TryParse(dateTimeStr, out DateTime value))
                    TimeValue = value;
                // Runs whether or not parsing succeeded, so an unreadable result still dismisses
                // the popup.
                PopChoice.IsOpen = false;
            };
            PopChoice.Child = dttime;
            PopChoice.IsOpen = true;
        }

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree, and each time a set
        /// StartValue overwrites the text, even after a value was picked.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (StartValue != DateTime.MinValue)
            {
                TimeTxtBlock.Text = StartValue.ToString(TimeFormat);
            }
        }

        public string TimeFormat
        {
            get => (string)GetValue(TimeFormatProperty);
            set => SetValue(TimeFormatProperty, value);
        }

        public DateTime TimeValue
        {
            get => (DateTime)GetValue(TimeValueProperty);
            set => SetValue(TimeValueProperty, value);
        }

        public DateTime StartValue
        {
            get => (DateTime)GetValue(StartValueProperty);
            set => SetValue(StartValueProperty, value);
        }

        public DateTime EndValue
        {
            get => (DateTime)GetValue(EndValueProperty);
            set => SetValue(EndValueProperty, value);
        }


        private static void OnTimeValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DateTimePicker dateTimePicker))
            {
                return;
            }
            // Changing TimeFormat later does not reformat the text; only a new TimeValue does.
            dateTimePicker.TimeTxtBlock.Text = dateTimePicker.TimeValue.ToString(dateTimePicker.TimeFormat);
        }

        /// <summary>
        /// 根据选择器状态改变边框颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PopChoiceIsOpenChanged(object sender, EventArgs e)
        {
            // SetResourceReference looks the key up dynamically, so replacing those brush
            // resources later also updates the border.
            MyBorder.SetResourceReference(BorderBrushProperty, PopChoice.IsOpen ? "CheckedBrush" : "NormalBrush");
        }
    }
}
