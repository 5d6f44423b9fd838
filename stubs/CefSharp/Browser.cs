// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.
using CefSharp.WinForms;

namespace CefSharp
{
    /// <summary>
    /// The browser of a ChromiumWebBrowser. Nothing renders, so it only reloads its host's address.
    /// </summary>
    public class Browser : IBrowser
    {
        private readonly ChromiumWebBrowser _host;
        private bool _isClosed;

        internal Browser(ChromiumWebBrowser host)
        {
            _host = host;
        }

        /// <summary>
        /// Loads the current address again, unless the browser was closed. Nothing is cached here, so
        /// ignoreCache changes nothing.
        /// </summary>
        public void Reload(bool ignoreCache = false)
        {
            if (!_isClosed)
            {
                _host.Load(_host.Address);
            }
        }

        /// <summary>
        /// No page runs that could refuse to close, so forceClose changes nothing.
        /// </summary>
        public void CloseBrowser(bool forceClose)
        {
            _isClosed = true;
        }

        /// <summary>
        /// Nothing renders, so there are no dev tools to show.
        /// </summary>
        public void ShowDevTools()
        {
        }
    }
}
