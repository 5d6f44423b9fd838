// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.
using CefSharp.WinForms;

namespace CefSharp
{
    /// <summary>
    /// The browser of a ChromiumWebBrowser. Nothing renders, so it records what it was asked to do.
    /// </summary>
    public class Browser : IBrowser
    {
        private readonly ChromiumWebBrowser _host;

        internal Browser(ChromiumWebBrowser host)
        {
            _host = host;
        }

        public int ReloadCount { get; private set; }

        public bool IsDevToolsShown { get; private set; }

        public bool IsClosed { get; private set; }

        /// <summary>
        /// Loads the current address again. Nothing is cached here, so ignoreCache changes nothing.
        /// </summary>
        public void Reload(bool ignoreCache = false)
        {
            ReloadCount++;
            _host.Load(_host.Address);
        }

        /// <summary>
        /// No page runs that could refuse to close, so forceClose changes nothing.
        /// </summary>
        public void CloseBrowser(bool forceClose)
        {
            IsClosed = true;
            IsDevToolsShown = false;
        }

        public void ShowDevTools()
        {
            IsDevToolsShown = true;
        }
    }
}
