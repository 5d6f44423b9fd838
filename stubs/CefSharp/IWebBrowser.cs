// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.

namespace CefSharp
{
    /// <summary>
    /// A browser control as the handlers see it.
    /// </summary>
    public interface IWebBrowser
    {
        /// <summary>
        /// Navigates to the address.
        /// </summary>
        void Load(string url);
    }
}
