using System;

namespace Vellavel.IxsaLia.Presentation.ViewModels.Common
{
    /// <summary>
    /// 向视图发出事件的ViewModel（例如请求打开窗口）；视图通过 SubscribeViewModelEvent 按参数类型订阅
    /// </summary>
    public interface IViewModelEventSource
    {
        /// <summary>
        /// 事件参数为任意类型，订阅方按类型筛选；可能在任意线程触发
        /// </summary>
        event Action<object> ViewModelEventRaised;
    }
}
