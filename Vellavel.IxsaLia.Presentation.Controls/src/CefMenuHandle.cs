/*
 * Returns ShowContextMenu from OnContextMenuOpening, so setting it false keeps a page's
 * right-click menu from opening.
 */
using CefSharp;

namespace Vellavel.IxsaLia.Presentation.Controls
{
    /// <summary>
    /// 网页右键菜单：ShowContextMenu 为 false 时不弹出
    /// </summary>
    public class CefMenuHandle : IContextMenuHandler
    {
        public bool ShowContextMenu { get; set; } = true;

        public bool OnContextMenuOpening(IWebBrowser chromiumWebBrowser)
        {
            return ShowContextMenu;
        }
    }
}
