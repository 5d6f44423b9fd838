// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.
using System;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    /// <summary>
    /// A WinForms browser control. Its browser exists once the control's handle does. Nothing is
    /// rendered: it keeps the address it was asked to show and passes keys to its keyboard handler.
    /// </summary>
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private Browser _browser;

        public ChromiumWebBrowser(string address)
        {
            Address = address;
        }

        /// <summary>
        /// The address last loaded; markup from LoadHtml is kept as a data: address.
        /// </summary>
        public string Address { get; private set; }

        public IDownloadHandler DownloadHandler { get; set; }

        public IContextMenuHandler MenuHandler { get; set; }

        public IKeyboardHandler KeyboardHandler { get; set; }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public bool IsBrowserInitialized
        {
            get { return _browser != null; }
        }

        /// <summary>
        /// Raised once, when the browser has been created.
        /// </summary>
        public event EventHandler IsBrowserInitializedChanged;

        /// <summary>
        /// The browser, or null before the control's handle exists.
        /// </summary>
        public IBrowser GetBrowser()
        {
            return _browser;
        }

        public void Load(string url)
        {
            Address = url;
        }

        /// <summary>
        /// Shows markup by loading it as a data: address, base64 or percent encoded.
        /// </summary>
        public void LoadHtml(string html, bool asBase64)
        {
            Load(asBase64
                ? "data:text/html;base64," + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(html))
                : "data:text/html," + Uri.EscapeDataString(html));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (_browser == null)
            {
                _browser = new Browser(this);
                IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            e.Handled |= HandleKey(KeyType.RawKeyDown, e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            e.Handled |= HandleKey(KeyType.KeyUp, e);
        }

        /// <summary>
        /// OnPreKeyEvent sees the key first; OnKeyEvent sees it only if that did not handle it. A
        /// WinForms key event carries no native scan code, so 0 is passed for it.
        /// </summary>
        private bool HandleKey(KeyType type, KeyEventArgs e)
        {
            if (KeyboardHandler == null || _browser == null)
            {
                return false;
            }
            var modifiers = (e.Shift ? CefEventFlags.ShiftDown : CefEventFlags.None)
                | (e.Control ? CefEventFlags.ControlDown : CefEventFlags.None)
                | (e.Alt ? CefEventFlags.AltDown : CefEventFlags.None);
            var isKeyboardShortcut = false;
            return KeyboardHandler.OnPreKeyEvent(this, _browser, type, e.KeyValue, 0, modifiers, e.Alt, ref isKeyboardShortcut)
                || KeyboardHandler.OnKeyEvent(this, _browser, type, e.KeyValue, 0, modifiers, e.Alt);
        }
    }
}
