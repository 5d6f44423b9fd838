using System;
using System.Collections.Concurrent;

namespace Vellavel.IxsaLia.Core
{
    /// <summary>
    /// 服务管理：客户端启动时注册服务（IUiService、IHotKeyService 等），控件按类型取用；未注册时取到 null。
    /// </summary>
    public class ServiceManager
    {
        private readonly ConcurrentDictionary<Type, object> _services = new ConcurrentDictionary<Type, object>();

        public static ServiceManager Instance { get; } = new ServiceManager();

        /// <summary>
        /// The UI thread's queue. Until the client sets its adapter, the action runs at once on the caller's
        /// thread.
        /// </summary>
        public static IMainDispatcher MainDispatcher { get; set; } = new ImmediateDispatcher();

        public void Register<T>(T service)
        {
            _services[typeof(T)] = service;
        }

        public T GetService<T>() where T : class
        {
            object service;
            return _services.TryGetValue(typeof(T), out service) ? service as T : null;
        }

        private sealed class ImmediateDispatcher : IMainDispatcher
        {
            public void BeginInvoke(VDispatcherPriority priority, Action action)
            {
                action();
            }
        }
    }
}
