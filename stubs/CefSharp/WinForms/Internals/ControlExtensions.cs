// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.
using System.Windows.Forms;

namespace CefSharp.WinForms.Internals
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Gives the control the input focus; false when it can't take it (e.g. hidden).
        /// </summary>
        public static bool Activate(this Control control)
        {
            return control.Focus();
        }
    }
}
