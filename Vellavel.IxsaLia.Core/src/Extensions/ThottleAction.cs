using System;
using System.Threading;

namespace Vellavel.IxsaLia.Core.Extensions
{
    /// <summary>
    /// Runs its action once the calls to <see cref="Invoke"/> have paused for the given time: every call
    /// restarts the wait, so a burst of calls gives one run. The action runs on a thread-pool thread.
    /// </summary>
    public class ThottleAction
    {
        private readonly Action _action;
        private readonly object _lock = new object();
        private Timer _timer;
        private int _generation;

        public ThottleAction(Action action)
        {
            _action = action;
        }

        public void Invoke(int milliseconds)
        {
            lock (_lock)
            {
                var generation = ++_generation;
                _timer?.Dispose();
                _timer = new Timer(_ => OnElapsed(generation), null, milliseconds, Timeout.Infinite);
            }
        }

        private void OnElapsed(int generation)
        {
            lock (_lock)
            {
                // A call made after this timer was armed has replaced it.
                if (generation != _generation)
                {
                    return;
                }
                _timer.Dispose();
                _timer = null;
            }
            _action();
        }
    }
}
