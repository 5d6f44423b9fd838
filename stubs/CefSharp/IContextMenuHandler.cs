// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.

namespace CefSharp
{
    /// <summary>
    /// Decides whether the page's context menu opens.
    /// </summary>
    public interface IContextMenuHandler
    {
        /// <summary>
        /// Called on a right click; returning false keeps the menu closed.
        /// </summary>
        bool OnContextMenuOpening(IWebBrowser chromiumWebBrowser);
    }
}
