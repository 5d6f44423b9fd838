using Vellavel.IxsaLia.Infrastructure.Events.Base;

namespace Vellavel.IxsaLia.Infrastructure.Events.CustomEvents
{
    /// <summary>
    /// 切换量化平台侧边栏 Tab；payload 为 Tab 索引（0 我的策略，1 策略评分器，2 策略比较器）。
    /// </summary>
    public class SwitchToStrategyTabEvent : PubSubEvent<int>
    {
    }
}
