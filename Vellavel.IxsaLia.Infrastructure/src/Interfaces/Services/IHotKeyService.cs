/*
 * Lets code subscribe to key presses and releases before they reach their target element.
 */
using System.Windows.Input;

namespace Vellavel.IxsaLia.Infrastructure.Interfaces.Services
{
    /// <summary>
    /// 全局按键（客户端实现并注册）：主窗口的按下/抬起预览事件，sender 为主窗口。
    /// </summary>
    public interface IHotKeyService
    {
        event KeyEventHandler PreviewKeyDown;

        event KeyEventHandler PreviewKeyUP;
    }
}
