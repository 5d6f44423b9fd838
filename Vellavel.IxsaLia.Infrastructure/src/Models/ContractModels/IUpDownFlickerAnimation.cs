/*
 * The current change is exposed read-only as text, while the previous change is a writable double.
 */
namespace Vellavel.IxsaLia.Infrastructure.Models.ContractModels
{
    /// <summary>
    /// 涨跌闪烁动画的数据：当前值（文本）与上次的值，比较两者决定播放上涨或下跌动画。
    /// </summary>
    public interface IUpDownFlickerAnimation
    {
        string Value { get; }

        double OldValue { get; set; }
    }
}
