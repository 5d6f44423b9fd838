/*
 * Lets a K-line chart clear its chart group's shared cursor time after a zoom or a cursor move.
 */
using System;
using Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.Trend;

namespace Vellavel.IxsaLia.Presentation.ViewModels.Charts.KLine
{
    /// <summary>
    /// K线图的ViewModel
    /// </summary>
    public class KLineChartViewModel
    {
        /// <summary>
        /// 所在的图表组
        /// </summary>
        public ChartGroupBaseViewModel<BaseKLineBar, KLineChartViewModel> Parent { get; set; }

        /// <summary>
        /// 缩放或移动光标后复位：不再记着光标时间，缩放改以最后一根 bar 为中心
        /// </summary>
        public void ReSetAfterZoomOrMoveCursor()
        {
            // MinValue marks "no cursor time" on the state held by the shared Parent group.
            Parent.CurrentDateTime = DateTime.MinValue;
        }
    }
}
