/*
 * Masks a TextBox's text. The real input stays in Text, while DisplayText holds a copy in which
 * every character becomes PasswordChar, except that the newest character can stay readable for a
 * moment. Every Text change goes through OnTextChanged, which decides how many trailing characters
 * stay clear and calls ReplaceLastChar. After a reveal, StartTimer passes ReplaceLastChar(0) to
 * _method to mask the text again. Each render hides the TextBox's own text presenter, and copying
 * and the context menu are turned off.
 */
using Vellavel.IxsaLia.Infrastructure.Utilities;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    public class AppPasswordBox : TextBox
    {
        private readonly TimeInvokeMethod _method;
        public static readonly DependencyProperty DisplayTextProperty;
        public static readonly DependencyProperty PasswordCharProperty;

        static AppPasswordBox()
        {
            DisplayTextProperty = DependencyProperty.Register("DisplayText", typeof(string), typeof(AppPasswordBox), new PropertyMetadata(null));
            PasswordCharProperty = DependencyProperty.Register("PasswordChar", typeof(string), typeof(AppPasswordBox), new PropertyMetadata("●"));
            // The changed callback sends every edit to OnTextChanged, whether it is typed or set
            // from code.
            TextProperty.OverrideMetadata(typeof(AppPasswordBox), new FrameworkPropertyMetadata(OnTextPropertyChanged));
            FontFamilyProperty.OverrideMetadata(typeof(AppPasswordBox), new FrameworkPropertyMetadata(new FontFamily("Consolas")));
        }

        public AppPasswordBox()
        {
            _method = new TimeInvokeMethod(false);
            ContextMenu = null;
            // Cancelling every copy operation keeps the real Text from leaving the control through
            // the clipboard.
            DataObject.AddCopyingHandler(this, OnCancelCommand);
        }

        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }

        public string PasswordChar
        {
            get { return (string)GetValue(PasswordCharProperty); }
            set { SetValue(PasswordCharProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // This runs after each render, so the presenter is hidden once the template's visuals
            // exist; before then HideTextControl finds nothing and returns.
            HideTextControl();
        }

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppPasswordBox sBox = (AppPasswordBox)d;
            string oldValue = e.OldValue?.ToString();
            string newValue = e.NewValue?.ToString();
            sBox.OnTextChanged(oldValue, newValue);
        }

        private void OnTextChanged(string old, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                DisplayText = null; return;
            }

            if (string.IsNullOrEmpty(old))
            {
                // The last character is shown clear only while the control is loaded and visible;
                // text set before that is fully masked at once.
                if (this.IsLoaded && this.IsVisible)
                {
                    ReplaceLastChar(1);
                    StartTimer();
                }
                else
                {
                    ReplaceLastChar(0);
                }
            }
            else
            {
                // Shortening from the end, such as "abcd" to "abc", masks everything; any other
                // change, such as typing "abc" into "abcd", reveals the last character.
                if (old.Length > value.Length && old.StartsWith(value))
                {
                    ReplaceLastChar(0);
                }
                else
                {
                    if (this.IsLoaded && this.IsVisible)
                    {
                        ReplaceLastChar(1);
                        StartTimer();
                    }
                    else
                    {
                        ReplaceLastChar(0);
                    }
                }
            }
        }
        private void StartTimer()
        {
            // The masking call takes 0, so when _method runs it with the delay of 1000, the whole
            // text is masked again.
            _method.SetAction<int>(ReplaceLastChar, 0)
                .After(1000)
                .Go();
        }

        /// <summary>
        /// Masks all but the last displayCount characters: with Text "abc" and PasswordChar "●",
        /// displayCount 1 gives "●●c" and 0 gives "●●●". A null PasswordChar masks with nothing, so
        /// 1 gives just "c".
        /// </summary>
        private void ReplaceLastChar(int displayCount)
        {
            var displayStr = Text;
            if (string.IsNullOrEmpty(displayStr)) return;
            var passwordChar = PasswordChar ?? string.Empty;
            int displayLength = displayStr.Length;
            StringBuilder sBuilder = new StringBuilder(passwordChar.Length * displayLength);
            for (int i = 0; i < displayLength; i++)
            {
                if (i < displayLength - displayCount)
                {
                    sBuilder.Append(passwordChar);
                }
                else
                {
                    sBuilder.Append(displayStr[i]);
                }
            }

            DisplayText = sBuilder.ToString();
        }

        private void HideTextControl()
        {
            var scroller = Utility.FindVisualChild<ScrollViewer>(this);
            if (scroller == null) return;
            var content = Utility.FindVisualChild<ScrollContentPresenter>(scroller)?.Content as FrameworkElement;
            if (content == null) return;
            // Hidden rather than Collapsed keeps the presenter's layout space, so the control
            // sizes itself as if the text were shown.
            content.Visibility = Visibility.Hidden;
        }

        private static void OnCancelCommand(object sender, DataObjectEventArgs e)
        {
            e.CancelCommand();
        }
    }
}
