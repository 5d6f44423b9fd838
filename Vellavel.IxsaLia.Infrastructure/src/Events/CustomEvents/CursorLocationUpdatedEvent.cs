using Vellavel.IxsaLia.Infrastructure.Events.Base;

namespace Vellavel.IxsaLia.Infrastructure.Events.CustomEvents
{
    /// <summary>
    /// A chart reports the date under its cursor.
    /// </summary>
    public class CursorLocationUpdatedEvent : PubSubEvent<CursorLocationArgs>
    {
    }
}
