using Vellavel.IxsaLia.Infrastructure.Events.Base;
using Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.QuantitativePlatform;

namespace Vellavel.IxsaLia.Infrastructure.Events.CustomEvents
{
    /// <summary>
    /// 交易模块的策略填充（Type 1 策略比较器，Type 2 策略评分器）。
    /// </summary>
    public class SyncStrategyEvent : PubSubEvent<SyncStrategyJsonModel>
    {
    }
}
