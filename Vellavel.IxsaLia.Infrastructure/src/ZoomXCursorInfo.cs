using System;

namespace Vellavel.IxsaLia.Infrastructure
{
    /// <summary>
    /// Payload of CursorXUpdatedEvent: the bar time a zoomed chart put its cursor on, and whether its
    /// cross-hair is shown.
    /// </summary>
    public class ZoomXCursorInfo
    {
        public ZoomXCursorInfo(DateTime time, bool isShowCrossHair)
        {
            Time = time;
            IsShowCrossHair = isShowCrossHair;
        }

        public DateTime Time { get; }

        public bool IsShowCrossHair { get; }
    }
}
