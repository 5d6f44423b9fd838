/*
 * Lets code that only knows IMainDispatcher queue work on the WPF UI thread: BeginInvoke posts the
 * action to the wrapped Dispatcher and returns without waiting.
 */
using System;
using System.Windows.Threading;
using Vellavel.IxsaLia.Core;

namespace Vellavel.IxsaLia.Services
{
    /// <summary>
    /// ServiceManager.MainDispatcher 的 WPF 实现：把操作排到界面线程
    /// </summary>
    public class WpfMainDispatcher : IMainDispatcher
    {
        private readonly Dispatcher _dispatcher;

        public WpfMainDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public void BeginInvoke(VDispatcherPriority priority, Action action)
        {
            // The priority is cast by its numeric value, so each VDispatcherPriority member must
            // carry the same number as its DispatcherPriority counterpart.
            _dispatcher.BeginInvoke((DispatcherPriority)priority, action);
        }
    }
}
