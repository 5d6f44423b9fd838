/*
 * Checks that ThottleAction debounces. Five Invoke(400) calls spaced 20 ms apart run the action
 * not at all during the burst and exactly once after the pause.
 */
using System.Threading;
using Vellavel.IxsaLia.Core.Extensions;
using Xunit;

namespace Vellavel.IxsaLia.Tests.Infrastructure
{
    /// <summary>
    /// BeltevelDataGridControl hands its scroll position to the view model through ThottleAction.
    /// </summary>
    public class ThottleActionTests
    {
        [Fact]
        public void BurstOfCallsRunsTheActionOnceAfterThePause()
        {
            var runs = 0;
            using (var ran = new ManualResetEventSlim())
            {
                var throttle = new ThottleAction(() =>
                {
                    Interlocked.Increment(ref runs);
                    ran.Set();
                });

                for (var i = 0; i < 5; i++)
                {
                    throttle.Invoke(400);
                    Thread.Sleep(20);
                }
                // About 100 ms have passed, well under the 400 ms pause, so nothing may have run
                // yet.
                Assert.Equal(0, Volatile.Read(ref runs));

                Assert.True(ran.Wait(5000));
                // Waits past another pause to catch a second, unwanted run.
                Thread.Sleep(600);
                Assert.Equal(1, Volatile.Read(ref runs));
            }
        }
    }
}
