/*
 * Decides the flash direction from the string form of a value and the previous value the caller
 * stores.
 */
using System;
using System.Globalization;

namespace Vellavel.IxsaLia.Presentation.Controls.Common.StoryBoard
{
    public static partial class StoryBoardHelperBase
    {
        /// <summary>
        /// 比较新值与旧值：1 上涨，-1 下跌，0 不播放。
        /// 新值不是数字、旧值为 0（首次出现或切换了合约）或两者相等时为 0。
        /// setOldValue 存入新值并返回旧值。
        /// </summary>
        public static int GetTrend<T>(T item, Func<T, string> getValue, Func<T, double, double> setOldValue)
        {
            if (!double.TryParse(getValue(item), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                return 0;
            }
            // The new value is stored before the checks, so the next call compares against it; old
            // 10.5 and new 10.8 give 1, then 10.8 again gives 0.
            var oldValue = setOldValue(item, value);
            if (oldValue == 0 || value == oldValue)
            {
                return 0;
            }
            return value > oldValue ? 1 : -1;
        }
    }
}
