// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.

namespace CefSharp
{
    /// <summary>
    /// The browser inside a browser control.
    /// </summary>
    public interface IBrowser
    {
        void Reload(bool ignoreCache = false);

        void CloseBrowser(bool forceClose);

        void ShowDevTools();
    }
}
