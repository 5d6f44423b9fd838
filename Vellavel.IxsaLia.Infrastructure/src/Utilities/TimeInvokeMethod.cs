/*
 * Runs a stored action once after a delay, with each Go replacing any call still pending. Go bumps
 * a generation counter, disposes the previous timer and starts a one-shot timer that captures the
 * new generation and the current action. When the timer fires, OnElapsed runs the action only if
 * no later Go has bumped the counter. It runs it directly on the timer thread, or queues it to the
 * UI dispatcher and checks again there. The fields are read and written under _lock, so setup and
 * Go may come from any thread.
 */
using System;
using System.Threading;
using Vellavel.IxsaLia.Core;

namespace Vellavel.IxsaLia.Infrastructure.Utilities
{
    /// <summary>
    /// 延时调用：SetAction(...).After(ms).Go() 在 ms 毫秒后调用一次；再次 Go 取代尚未执行的调用。
    /// </summary>
    public class TimeInvokeMethod
    {
        private readonly bool _invokeOnTimerThread;
        private readonly object _lock = new object();
        private Action _action;
        private int _delay;
        private Timer _timer;
        /// <summary>
        /// Incremented by every Go, and a callback whose captured value differs has been replaced;
        /// with After(100), a Go at 0 ms and another at 50 ms run the action once, near 150 ms.
        /// </summary>
        private int _generation;

        /// <param name="invokeOnTimerThread">false: the action runs on the UI thread (ServiceManager.MainDispatcher);
        /// true: on the timer's thread-pool thread.</param>
        public TimeInvokeMethod(bool invokeOnTimerThread)
        {
            _invokeOnTimerThread = invokeOnTimerThread;
        }

        public TimeInvokeMethod SetAction<T>(Action<T> action, T arg)
        {
            lock (_lock)
            {
                _action = () => action(arg);
            }
            return this;
        }

        public TimeInvokeMethod After(int milliseconds)
        {
            lock (_lock)
            {
                _delay = milliseconds;
            }
            return this;
        }

        public void Go()
        {
            lock (_lock)
            {
                var generation = ++_generation;
                // Captured at Go, so a later SetAction changes only calls started after it.
                var action = _action;
                _timer?.Dispose();
                _timer = new Timer(_ => OnElapsed(generation, action), null, _delay, Timeout.Infinite);
            }
        }

        private void OnElapsed(int generation, Action action)
        {
            if (!IsCurrent(generation))
            {
                return;
            }
            if (_invokeOnTimerThread)
            {
                action();
                return;
            }
            // Checked again on the UI thread: a Go made while this call was queued replaces it too.
            ServiceManager.MainDispatcher.BeginInvoke(VDispatcherPriority.Normal, () =>
            {
                if (IsCurrent(generation))
                {
                    action();
                }
            });
        }

        private bool IsCurrent(int generation)
        {
            lock (_lock)
            {
                return generation == _generation;
            }
        }
    }
}
