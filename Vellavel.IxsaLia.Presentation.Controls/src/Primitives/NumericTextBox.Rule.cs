/*
 * Holds the text rule shared by typing and pasting in the numeric box.
 */
namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    public partial class NumericTextBox
    {
        /// <summary>
        /// 可接受的文本：空，或数字加至多一个小数点（如 "100"、"0.5"、"12."）
        /// </summary>
        public static bool IsNumericText(string text)
        {
            var hasPoint = false;
            foreach (var c in text)
            {
                // A second '.' falls through to the digit check and fails, so "1.2.3" is rejected,
                // as are signs and exponents.
                if (c == '.' && !hasPoint)
                {
                    hasPoint = true;
                }
                else if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
