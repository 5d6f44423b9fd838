// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.

namespace CefSharp
{
    /// <summary>
    /// Sees the key events of a browser. Returning true marks the event handled.
    /// </summary>
    public interface IKeyboardHandler
    {
        /// <summary>
        /// Called after the page had the key.
        /// </summary>
        bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode,
            CefEventFlags modifiers, bool isSystemKey);

        /// <summary>
        /// Called before the page gets the key.
        /// </summary>
        bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode,
            CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut);
    }
}
