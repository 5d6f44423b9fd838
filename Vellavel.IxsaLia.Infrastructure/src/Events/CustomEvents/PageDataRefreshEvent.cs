using Vellavel.IxsaLia.Infrastructure.Events.Base;

namespace Vellavel.IxsaLia.Infrastructure.Events.CustomEvents
{
    /// <summary>
    /// The shown page's data is to be reloaded.
    /// </summary>
    public class PageDataRefreshEvent : PubSubEvent<long>
    {
    }
}
