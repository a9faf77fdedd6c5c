using System.Threading;
using System.Threading.Tasks;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.UtilsLib
{
    /// <summary>
    /// The device configure/await jobs rest on this: AbortTask ends a waiting callback, and
    /// Completing is raised with the result in PendingResult before the task completes.
    /// </summary>
    public class TaskRunnerTests
    {
        private sealed class WaitUntilAborted : TaskRunner<bool>
        {
            public WaitUntilAborted() : base("TaskRunnerTests") { }

            protected override bool TaskCallback()
            {
                while (!Cancellation.IsCancellationRequested) Thread.Sleep(10);
                return false;
            }
        }

        [Fact]
        public async Task AbortEndsTheCallbackAndCompletingSeesTheResult()
        {
            var runner = new WaitUntilAborted();
            bool? resultSeenInCompleting = null;
            runner.Completing += (s, e) => resultSeenInCompleting = runner.PendingResult;

            runner.RunTask();
            Task<bool> task = runner.GetTask();
            Assert.NotSame(task, await Task.WhenAny(task, Task.Delay(100)));
            runner.AbortTask();

            Assert.Same(task, await Task.WhenAny(task, Task.Delay(5000)));
            Assert.False(await task);
            Assert.Equal(false, resultSeenInCompleting);
        }
    }
}
