namespace Solsanex.SMPP.Common
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// A task scheduler that runs a set of long-running worker tasks in parallel, consuming from a single work queue.
    /// </summary>
    public sealed class WorkersTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly CancellationToken cancel;

        private readonly string name;

        private readonly ThreadLocal<int?> workerTaskId =
            new ThreadLocal<int?>(() => null, trackAllValues: false);

        private readonly BlockingCollection<Task> work = new BlockingCollection<Task>();

        private readonly List<Task> workers = new List<Task>();

        private int maxConcurrencyLevel;

        private int stopping;

        private bool wasDisposed;

        /// <summary>
        /// Constructs a new task scheduler for executing tasks using a specified number of workers.
        /// </summary>
        /// <param name="workersCount">The number of worker threads to use.</param>
        /// <param name="threadName">The thread name to assign to each worker thread, if desired.</param>
        /// <param name="token">The cancellation token used when adding tasks to the queue.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WorkersTaskScheduler(int workersCount, string threadName = null, CancellationToken token = default)
        {
            this.cancel = token;
            this.name = threadName;
            this.StartWorkers(workersCount);
        }

        /// <summary>
        /// Gets the maximum concurrency level supported by this scheduler.
        /// </summary>
        public override int MaximumConcurrencyLevel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.maxConcurrencyLevel;
        }

        /// <summary>
        /// Gets the number of workers this scheduler has.
        /// </summary>
        public int WorkerCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.maxConcurrencyLevel;

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => this.StartWorkers(value);
        }

        /// <summary>
        /// Gets the number of tasks left in scheduler queue.
        /// </summary>
        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get =>
                this.wasDisposed
                    ? 0
                    : this.work.Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Work()
        {
            // Only dedicated LongRunning threads are named, and an existing name is left alone
            // because a thread name can be set just once.
            if (!Thread.CurrentThread.IsThreadPoolThread && string.IsNullOrEmpty(Thread.CurrentThread.Name))
            {
                Thread.CurrentThread.Name = this.name;
            }

            // Records the worker task's own id so Cleanup can tell whether it is being called from
            // inside a worker.
            this.workerTaskId.Value = Task.CurrentId;

            try
            {
                foreach (var task in this.work.GetConsumingEnumerable())
                {
                    // A completed task in the queue is the stop signal queued when shrinking; real
                    // tasks handed to QueueTask are never already completed, so they always reach
                    // TryExecuteTask.
                    if (task.IsCompleted)
                    {
                        break;
                    }

                    this.TryExecuteTask(task);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (OperationCanceledException)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartWorkers(int count)
        {
            // At least one worker is required; zero would leave queued tasks never run.
            if (count < 1)
                throw new ArgumentException(nameof(count) + " must be at least 1.", nameof(count));

            lock (this.workers)
            {
                // Workers already sent a stop signal are leaving, so only the others count.
                var live = this.workers.Count - this.stopping;
                if (count > live)
                {
                    // grow
                    for (var i = live; i < count; i++)
                    {
                        var worker = new Task(this.Work, TaskCreationOptions.LongRunning | TaskCreationOptions.RunContinuationsAsynchronously);
                        // When a worker exits, this continuation drops it from the list, so the
                        // list count less the workers told to stop tracks live workers and a later
                        // grow starts only the missing ones.
                        worker.ContinueWith(this.OnWorkerExited);
                        this.workers.Add(worker);
                        worker.Start();
                    }
                }
                else if (count < live)
                {
                    // shrink
                    var diff = live - count;
                    this.stopping += diff;
                    for (var i = 0; i < diff; i++)
                    {
                        // Shrinking queues one completed task per surplus worker; whichever worker
                        // dequeues it sees IsCompleted and exits its loop, so exactly diff workers
                        // stop, though not necessarily the newest ones.
                        this.QueueTask(Task.FromResult(0));
                    }
                }

                // The level is updated at once, before surplus workers have actually exited.
                this.maxConcurrencyLevel = count;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IEnumerable<Task> GetScheduledTasks() =>
            this.work.ToArray();

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void QueueTask(Task task)
        {
            if (this.wasDisposed)
                throw new ObjectDisposedException(GetType().FullName);

            if (task == null)
                throw new ArgumentNullException(nameof(task));

            try
            {
                // Adding is cancelled through the constructor token; a cancelled add is swallowed
                // only for a task that is already complete, otherwise the task ends faulted instead
                // of never running.
                this.work.Add(task, this.cancel);
            }
            catch (OperationCanceledException)
            {
                if (!task.IsCompleted)
                    throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) =>
            false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Cleanup(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (this.wasDisposed)
            {
                return;
            }

            // Completing adding first lets every worker drain the remaining queue and leave
            // GetConsumingEnumerable, so the WaitAll below can finish.
            this.work.CompleteAdding();
            Task[] toWait;
            lock (this.workers)
            {
                // With no workers left there is nothing to wait for; the queue stays undisposed
                // and wasDisposed stays false, so a later Dispose runs this again.
                if (this.workers.Count == 0)
                {
                    return;
                }

                // the worker running on the current thread is not waited for
                toWait = this.workers.Where(x => x.Id != this.workerTaskId.Value).ToArray();
                this.workers.Clear();
                this.stopping = 0;
            }

            Task.WaitAll(toWait);
            this.work.Dispose();
            this.wasDisposed = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose() => this.Cleanup(disposing: true);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnWorkerExited(Task task)
        {
            lock (this.workers)
            {
                // Before disposal a worker leaves only on a stop signal.
                if (this.workers.Remove(task) && this.stopping > 0)
                {
                    this.stopping--;
                }
            }
        }
    }
}
