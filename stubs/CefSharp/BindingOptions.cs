// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.

namespace CefSharp
{
    /// <summary>
    /// How a .NET object is shown to script.
    /// </summary>
    public class BindingOptions
    {
        /// <summary>
        /// When true, member names reach script with a lower-case first letter.
        /// </summary>
        public bool CamelCaseJavascriptNames { get; set; } = true;
    }
}
