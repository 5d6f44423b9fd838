using Vellavel.IxsaLia.Infrastructure.Events.Base;

namespace Vellavel.IxsaLia.Infrastructure.Events.CustomEvents
{
    /// <summary>
    /// A zoomed chart moved its cursor to a bar time.
    /// </summary>
    public class CursorXUpdatedEvent : PubSubEvent<ZoomXCursorInfo>
    {
    }
}
