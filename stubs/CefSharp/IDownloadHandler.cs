// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.

namespace CefSharp
{
    /// <summary>
    /// Decides what becomes of a download the page starts.
    /// </summary>
    public interface IDownloadHandler
    {
        /// <summary>
        /// Returns the full path to save the download to, or null to drop it.
        /// </summary>
        string OnDownloadStarting(IWebBrowser chromiumWebBrowser, string url, string suggestedFileName);
    }
}
