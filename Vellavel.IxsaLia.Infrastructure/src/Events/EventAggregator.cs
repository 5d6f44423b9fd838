/*
 * Hands out one shared instance per event type, creating it with its parameterless constructor the
 * first time any caller asks for it.
 */
using System;
using System.Collections.Generic;

namespace Vellavel.IxsaLia.Infrastructure.Events
{
    /// <summary>
    /// 事件聚合器：每种事件类型一个实例，订阅方与发布方取到同一个事件。
    /// </summary>
    public class EventAggregator
    {
        private readonly Dictionary<Type, object> _events = new Dictionary<Type, object>();

        public static EventAggregator Instance { get; } = new EventAggregator();

        public TEvent GetEvent<TEvent>() where TEvent : new()
        {
            // The lock makes first creation atomic, so concurrent first requests still get the
            // same instance.
            lock (_events)
            {
                object existing;
                if (!_events.TryGetValue(typeof(TEvent), out existing))
                {
                    existing = new TEvent();
                    _events[typeof(TEvent)] = existing;
                }
                return (TEvent)existing;
            }
        }
    }
}
