// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.

namespace CefSharp
{
    /// <summary>
    /// Kind of key event handed to an IKeyboardHandler.
    /// </summary>
    public enum KeyType
    {
        RawKeyDown,
        KeyUp
    }
}
