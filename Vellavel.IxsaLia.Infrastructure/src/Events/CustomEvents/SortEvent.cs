using Vellavel.IxsaLia.Infrastructure.Events.Base;

namespace Vellavel.IxsaLia.Infrastructure.Events.CustomEvents
{
    /// <summary>
    /// A grid was sorted; the payload names the grid's channel.
    /// </summary>
    public class SortEvent : PubSubEvent<MessageChannel>
    {
    }
}
