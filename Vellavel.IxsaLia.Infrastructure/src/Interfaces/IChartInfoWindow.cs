using System;
using SciChart.Charting.ChartModifiers;

namespace Vellavel.IxsaLia.Infrastructure.Interfaces
{
    /// <summary>
    /// 图表信息窗口：显示光标处 bar 的数据。
    /// </summary>
    public interface IChartInfoWindow
    {
        void Display(bool show);

        void SetCloseAction(Action closeAction);

        void Reset();

        /// <summary>
        /// Shows the data of the bar at this index.
        /// </summary>
        void Update(IChartModifierBase modifier, int index);

        /// <summary>
        /// Shows the data of the bar at this x value.
        /// </summary>
        void Update(IChartModifierBase modifier, IComparable value);
    }
}
