// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.
using System;

namespace CefSharp
{
    /// <summary>
    /// Modifier keys held during a key event.
    /// </summary>
    [Flags]
    public enum CefEventFlags
    {
        None = 0,
        ShiftDown = 1,
        ControlDown = 2,
        AltDown = 4
    }
}
