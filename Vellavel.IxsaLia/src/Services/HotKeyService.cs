/*
 * Re-raises a window's PreviewKeyDown and PreviewKeyUp through this service's own events, so
 * subscribers need no reference to the window.
 */
using System.Windows;
using System.Windows.Input;
using Vellavel.IxsaLia.Infrastructure.Interfaces.Services;

namespace Vellavel.IxsaLia.Services
{
    /// <summary>
    /// 把主窗口的按键预览事件转给订阅的控件
    /// </summary>
    public class HotKeyService : IHotKeyService
    {
        public event KeyEventHandler PreviewKeyDown;

        public event KeyEventHandler PreviewKeyUP;

        public void Attach(Window window)
        {
            // Subscribers get the window's own event args, so setting Handled stops the key's
            // routing in that window.
            window.PreviewKeyDown += (s, e) => PreviewKeyDown?.Invoke(s, e);
            window.PreviewKeyUp += (s, e) => PreviewKeyUP?.Invoke(s, e);
        }
    }
}
