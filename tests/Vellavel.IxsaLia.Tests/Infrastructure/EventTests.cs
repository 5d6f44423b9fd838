/*
 * Pins down the SortEvent delivery rules. A message filter decides which channels reach a
 * subscriber, and Unsubscribe stops delivery. A weakly held subscriber is dropped after collection
 * unless keepSubscriberReferenceAlive is set. ThreadOption.UIThread hands the call to
 * ServiceManager.MainDispatcher instead of running it on the publisher. Recorder writes
 * "name:channel" into a shared log, which each test compares at the end.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Events.Base;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Xunit;

namespace Vellavel.IxsaLia.Tests.Infrastructure
{
    /// <summary>
    /// The event rules the grids' sort handling rests on.
    /// </summary>
    public class EventTests
    {
        /// <summary>
        /// Its On method is the subscriber delegate, and the Recorder it is bound to is what a weak
        /// subscription keeps or loses.
        /// </summary>
        private sealed class Recorder
        {
            private readonly List<string> _log;
            private readonly string _name;

            public Recorder(List<string> log, string name)
            {
                _log = log;
                _name = name;
            }

            public void On(MessageChannel channel)
            {
                _log.Add(_name + ":" + channel);
            }
        }

        /// <summary>
        /// Queues instead of running, so a test can see that UI-thread delivery was deferred and
        /// then run it by hand.
        /// </summary>
        private sealed class QueueDispatcher : IMainDispatcher
        {
            public readonly List<KeyValuePair<VDispatcherPriority, Action>> Queue = new List<KeyValuePair<VDispatcherPriority, Action>>();

            public void BeginInvoke(VDispatcherPriority priority, Action action)
            {
                Queue.Add(new KeyValuePair<VDispatcherPriority, Action>(priority, action));
            }
        }

        [Fact]
        public void FilterDecidesDelivery_AndUnsubscribeStopsIt()
        {
            var log = new List<string>();
            var grid = new Recorder(log, "grid");
            // As ForUserSelectStockDataGridControl subscribes, and a publisher elsewhere reaches the same event.
            EventAggregator.Instance.GetEvent<SortEvent>().Subscribe(grid.On, t => t == MessageChannel.MarketQuote);

            // Channel _2 fails the filter, so only the MarketQuote publish made before Unsubscribe
            // reaches the log.
            EventAggregator.Instance.GetEvent<SortEvent>().Publish(MessageChannel._2);
            EventAggregator.Instance.GetEvent<SortEvent>().Publish(MessageChannel.MarketQuote);
            EventAggregator.Instance.GetEvent<SortEvent>().Unsubscribe(grid.On);
            EventAggregator.Instance.GetEvent<SortEvent>().Publish(MessageChannel.MarketQuote);

            Assert.Equal(new[] { "grid:MarketQuote" }, log);
            // Keeps grid reachable to the end, so the last publish can be missed only because of
            // Unsubscribe, not collection.
            GC.KeepAlive(grid);
        }

        [Fact]
        public void WeakSubscriberIsDroppedOnceCollected_KeptOneStillCalled()
        {
            var log = new List<string>();
            var sortEvent = new SortEvent();
            // Subscribing in a non-inlined helper leaves no local holding the Recorders, so only
            // keepSubscriberReferenceAlive can keep one alive.
            SubscribeUnreferenced(sortEvent, log);

            // Collect, wait for finalizers, then collect again, so the second pass reclaims
            // whatever finalization held.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            sortEvent.Publish(MessageChannel.Current);

            Assert.Equal(new[] { "kept:Current" }, log);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SubscribeUnreferenced(SortEvent sortEvent, List<string> log)
        {
            sortEvent.Subscribe(new Recorder(log, "weak").On);
            sortEvent.Subscribe(new Recorder(log, "kept").On, ThreadOption.PublisherThread, keepSubscriberReferenceAlive: true, messageFilter: null);
        }

        [Fact]
        public void UIThreadDeliveryGoesThroughMainDispatcher()
        {
            // The dispatcher is static, so the previous one is restored in finally for later
            // tests.
            var previous = ServiceManager.MainDispatcher;
            var dispatcher = new QueueDispatcher();
            ServiceManager.MainDispatcher = dispatcher;
            try
            {
                var log = new List<string>();
                var sortEvent = new SortEvent();
                // As BeltevelDataGridControl subscribes.
                sortEvent.Subscribe(new Recorder(log, "grid").On, ThreadOption.UIThread, keepSubscriberReferenceAlive: true,
                    messageFilter: t => t == MessageChannel.BeltevelDataGrid);

                sortEvent.Publish(MessageChannel.BeltevelDataGrid);
                // Publish only queued the call, so nothing is logged until the queued action runs.
                Assert.Empty(log);
                Assert.Single(dispatcher.Queue);

                dispatcher.Queue[0].Value();
                Assert.Equal(new[] { "grid:BeltevelDataGrid" }, log);
            }
            finally
            {
                ServiceManager.MainDispatcher = previous;
            }
        }
    }
}
