/*
 * Holds a change-rate value as text beside a writable previous numeric value for comparison.
 */
namespace Vellavel.IxsaLia.Infrastructure.Models.ContractModels
{
    /// <summary>
    /// 涨跌幅闪烁动画的数据：当前值（文本）与上次的值，比较两者决定播放上涨或下跌动画。
    /// </summary>
    public interface IUpDownRateFlickerAnimation
    {
        string Value { get; }

        double OldValue { get; set; }
    }
}
