/*
 * Replaces SimpleZoomPanModifier's mouse-wheel handling. Every wheel event is marked handled, and
 * the chart zooms only while the crosshair is shown.
 */
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;

namespace Vellavel.IxsaLia.Presentation.Controls.Common.SciChartCommon
{
    /// <summary>
    /// 滚轮放大缩小
    /// </summary>
    class MultipSimpleZoomPanModifier : SimpleZoomPanModifier
    {
        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            e.Handled = true;

            // Integer division by 120, the standard wheel step, so one notch gives 1 or -1 and a
            // delta smaller than 120 gives 0.
            var delta = e.Delta / 120 ;
            if (IsShowCrossHair)
            {
                Zoom(delta);
            }
        }
    }
}
