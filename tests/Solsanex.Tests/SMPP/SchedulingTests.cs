using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Solsanex.SMPP;
using Solsanex.SMPP.Common;
using Xunit;

namespace Solsanex.Tests.SMPP
{
    public class SchedulingTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Returns null for a name the assembly lacks, and the test then fails in Activator or
        /// GetMethod.
        /// </summary>
        private static Type Internal(string name)
        {
            return typeof(SmppClient).Assembly.GetType(name);
        }

        [Fact]
        public async Task ExclusiveJobsRunAfterAFaultedOne()
        {
            Type type = Internal("Locking.KeyedAsyncLock");
            object gate = Activator.CreateInstance(type);
            MethodInfo run = type.GetMethod("RunExclusiveAsync").MakeGenericMethod(typeof(int));
            MethodInfo run2 = type.GetMethod("RunExclusiveNoResultAsync");

            Func<Task<int>> fail = () => { throw new InvalidOperationException("first"); };
            // A faulted job must release its key; otherwise the next job on "connect" would never
            // start.
            await Assert.ThrowsAsync<InvalidOperationException>(() => (Task<int>)run.Invoke(gate, new object[] { "connect", fail }));
            Func<Task<int>> two = () => Task.FromResult(2);
            Assert.Equal(2, await (Task<int>)run.Invoke(gate, new object[] { "connect", two }));

            Func<Task> cancel = () => { throw new OperationCanceledException(); };
            // The no-result variant must do the same for a cancelled job.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => (Task)run2.Invoke(gate, new object[] { "disconnect", cancel }));
            Func<Task> done = () => Task.FromResult(0);
            await (Task)run2.Invoke(gate, new object[] { "disconnect", done });
        }

        /// <summary>
        /// Kept out of line so that the task is unreachable once this returns and the collector can
        /// finalize it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void FaultObserved(Exception error)
        {
            var source = new TaskCompletionSource<int>();
            Internal("App.Timeouts.TimeoutExtensions").GetMethod("ObserveFaults", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { source.Task });
            source.SetException(error);
        }

        [Fact]
        public void ObservedFaultsDoNotReachTheUnobservedEvent()
        {
            var error = new InvalidOperationException("observed");
            bool reported = false;
            EventHandler<UnobservedTaskExceptionEventArgs> handler = (sender, e) => reported |= e.Exception.InnerException == error;
            TaskScheduler.UnobservedTaskException += handler;
            try
            {
                FaultObserved(error);
                // The unobserved event is raised only when a faulted task is finalized, so
                // collection is forced several times.
                for (int i = 0; i < 10 && !reported; i++)
                {
                    Thread.Sleep(50);
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                Assert.False(reported);
            }
            finally
            {
                TaskScheduler.UnobservedTaskException -= handler;
            }
        }

        [Fact]
        public void ATaskStartedAfterTheSchedulersCancellationEnds()
        {
            var source = new CancellationTokenSource();
            using (var scheduler = new WorkersTaskScheduler(1, null, source.Token))
            {
                source.Cancel();
                var late = new Task(() => { });
                // Once the scheduler's token is cancelled, queuing throws and leaves the task
                // faulted.
                Assert.Throws<TaskSchedulerException>(() => late.Start(scheduler));
                Assert.True(late.IsFaulted);
            }
        }

        // Three busy workers lowered to two and then to one before they free up: one must stay to run the next task.
        private static void ShrinkTwiceLeavesOneWorker(TaskScheduler scheduler, Action<int> setCount)
        {
            using (var gate = new ManualResetEventSlim())
            {
                // Each task blocks on the gate, so all three workers stay busy while the count is
                // lowered.
                for (int i = 0; i < 3; i++)
                    Task.Factory.StartNew(() => gate.Wait(), CancellationToken.None, TaskCreationOptions.None, scheduler);
                setCount(2);
                setCount(1);
                gate.Set();
                // A bounded wait makes a scheduler left with no worker fail the test instead of
                // hanging it.
                Assert.True(Task.Factory.StartNew(() => 1, CancellationToken.None, TaskCreationOptions.None, scheduler).Wait(Wait));
            }
        }

        [Fact]
        public void LoweringTheWorkerCountTwiceKeepsTheRestWorking()
        {
            using (var workers = new WorkersTaskScheduler(3))
                ShrinkTwiceLeavesOneWorker(workers, (count) => workers.WorkerCount = count);

            Type type = Internal("Scheduling.DedicatedThreadScheduler");
            var dedicated = (TaskScheduler)Activator.CreateInstance(type, CancellationToken.None, 3, 0, null);
            ShrinkTwiceLeavesOneWorker(dedicated, (count) => type.GetMethod("AdjustWorkerCount").Invoke(dedicated, new object[] { count }));
            ((IDisposable)dedicated).Dispose();
        }
    }
}
