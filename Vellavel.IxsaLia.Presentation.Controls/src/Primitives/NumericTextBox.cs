/*
 * Checks every typed character and every paste by building the text as it would read after the
 * edit and testing it with IsNumericText. Typed input that fails is marked handled, and a paste
 * that fails is cancelled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    /// <summary>
    /// 只能输入数字（可带一个小数点）的文本框；键入与粘贴都检查
    /// </summary>
    public partial class NumericTextBox : TextBox
    {
        public NumericTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !IsNumericText(TextAfterInput(e.Text));
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // 空格不经过 TextInput 检查，在这里拦下
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            // Clipboard content without Unicode text gives null and the paste is cancelled.
            var text = e.DataObject.GetData(DataFormats.UnicodeText) as string;
            if (text == null || !IsNumericText(TextAfterInput(text)))
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// 输入替换选中部分后的文本
        /// </summary>
        private string TextAfterInput(string input)
        {
            // Only the selection is replaced: with "12.5" and the "2" selected, typing "." gives
            // "1..5", which is rejected.
            return Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, input);
        }
    }
}
