using System;

namespace Vellavel.IxsaLia.Core
{
    /// <summary>
    /// The UI thread's queue, without WPF: the client sets <see cref="ServiceManager.MainDispatcher"/> to an
    /// adapter over its WPF Dispatcher.
    /// </summary>
    public interface IMainDispatcher
    {
        void BeginInvoke(VDispatcherPriority priority, Action action);
    }
}
