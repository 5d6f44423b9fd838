using System;

namespace Vellavel.IxsaLia.Presentation.ViewModels.Charts
{
    /// <summary>
    /// 一组联动的图表（主图与副图）
    /// </summary>
    /// <typeparam name="TBar">bar 的类型</typeparam>
    /// <typeparam name="TChart">组内图表的ViewModel类型</typeparam>
    public class ChartGroupBaseViewModel<TBar, TChart>
    {
        /// <summary>
        /// 完全缩小时显示的 bar 数
        /// </summary>
        public int DisplayCount { get; set; } = 120;

        /// <summary>
        /// 当前（光标所在）bar 的时间；缩放以它为中心
        /// </summary>
        public DateTime CurrentDateTime { get; set; }
    }
}
