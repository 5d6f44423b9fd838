using System;
using System.Collections.Generic;
using System.Reflection;
using Vellavel.IxsaLia.Core;

namespace Vellavel.IxsaLia.Infrastructure.Events.Base
{
    /// <summary>
    /// 发布/订阅事件。订阅者的过滤器决定是否投递；UIThread 经 ServiceManager.MainDispatcher 投递；
    /// keepSubscriberReferenceAlive 为 false 时只弱引用订阅者，订阅者被回收后不再调用并移除订阅。
    /// </summary>
    public class PubSubEvent<TPayload>
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// On the publisher's thread, holding the subscriber weakly.
        /// </summary>
        public void Subscribe(Action<TPayload> action)
        {
            Subscribe(action, ThreadOption.PublisherThread, false, null);
        }

        /// <summary>
        /// On the publisher's thread, holding the subscriber weakly; only payloads the filter accepts are
        /// delivered.
        /// </summary>
        public void Subscribe(Action<TPayload> action, Predicate<TPayload> filter)
        {
            Subscribe(action, ThreadOption.PublisherThread, false, filter);
        }

        public void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> messageFilter)
        {
            var subscription = new Subscription
            {
                Action = new DelegateReference(action, keepSubscriberReferenceAlive),
                Filter = messageFilter == null ? null : new DelegateReference(messageFilter, keepSubscriberReferenceAlive),
                ThreadOption = threadOption
            };
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
        }

        /// <summary>
        /// Removes every subscription of this action (same target and method).
        /// </summary>
        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Action.Matches(subscriber));
            }
        }

        public void Publish(TPayload payload)
        {
            Subscription[] subscriptions;
            lock (_subscriptions)
            {
                // A subscriber (or its filter's owner) that was collected is dropped.
                _subscriptions.RemoveAll(s => s.Action.GetDelegate() == null || (s.Filter != null && s.Filter.GetDelegate() == null));
                subscriptions = _subscriptions.ToArray();
            }

            foreach (var subscription in subscriptions)
            {
                var action = (Action<TPayload>)subscription.Action.GetDelegate();
                var filter = (Predicate<TPayload>)subscription.Filter?.GetDelegate();
                if (action == null || (subscription.Filter != null && (filter == null || !filter(payload))))
                {
                    continue;
                }
                if (subscription.ThreadOption == ThreadOption.UIThread)
                {
                    ServiceManager.MainDispatcher.BeginInvoke(VDispatcherPriority.Normal, () => action(payload));
                }
                else
                {
                    action(payload);
                }
            }
        }

        private sealed class Subscription
        {
            public DelegateReference Action;
            public DelegateReference Filter;
            public ThreadOption ThreadOption;
        }

        /// <summary>
        /// A delegate held strongly, or through a weak reference to its target (static methods are always
        /// held strongly: they have no target to collect).
        /// </summary>
        private sealed class DelegateReference
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public DelegateReference(Delegate value, bool keepAlive)
            {
                if (keepAlive || value.Target == null)
                {
                    _strong = value;
                    return;
                }
                _target = new WeakReference(value.Target);
                _method = value.Method;
                _delegateType = value.GetType();
            }

            /// <summary>
            /// The delegate, or null once its target was collected.
            /// </summary>
            public Delegate GetDelegate()
            {
                if (_strong != null)
                {
                    return _strong;
                }
                var target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }

            public bool Matches(Delegate value)
            {
                if (_strong != null)
                {
                    return _strong.Equals(value);
                }
                return ReferenceEquals(_target.Target, value.Target) && _method.Equals(value.Method);
            }
        }
    }
}
