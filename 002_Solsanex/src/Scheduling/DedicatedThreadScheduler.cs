/*
 * Runs queued tasks on a set of long-running worker tasks that all drain one shared blocking
 * queue, so scheduled work never runs inline on the caller's thread. The worker list and the
 * retiring count are both guarded by a lock on the list. The set grows by starting workers and
 * shrinks by queueing already-completed sentinel tasks, each of which ends the one worker that
 * takes it. A continuation on every worker removes it from the list when it ends. Disposal
 * completes adding, so workers drain what remains and exit, then waits for them before disposing
 * the queue.
 */
using Localization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Scheduling
{
    internal class DedicatedThreadScheduler : TaskScheduler, IDisposable
    {
        public DedicatedThreadScheduler(CancellationToken cancellationToken, int threadCount, int boundedCapacity, string threadName = null)
        {
            isWorkerThread = new ThreadLocal<bool>(false);
            this.cancellationToken = cancellationToken;
            namePrefix = threadName;
            // A capacity of zero or less gives an unbounded queue; otherwise QueueTask blocks
            // while the queue already holds boundedCapacity tasks.
            if (0 < boundedCapacity)
                taskQueue = new BlockingCollection<Task>(boundedCapacity);
            else
                taskQueue = new BlockingCollection<Task>();
            workers = new List<Task>();
            // Starts threadCount workers at once, and throws if threadCount is below one.
            SetWorkerCount(threadCount);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task WaitForCompletionAsync()
        {
            try
            {
                Task[] pending;
                lock (workers)
                {
                    if (workers.Count == 0)
                        return;
                    // The calling task is left out so that a worker disposing the scheduler does
                    // not wait on itself. Clearing the list means later RemoveWorker calls find
                    // nothing to remove, which is why retiring is reset here as well.
                    pending = workers.Where((worker) => worker.Id != Task.CurrentId).ToArray();
                    workers.Clear();
                    retiring = 0;
                }
                // When called from a worker thread, the method returns without waiting on the
                // other workers.
                if (!isWorkerThread.Value)
                    await Task.WhenAll(pending).ConfigureAwait(false);
            }
            catch (AggregateException ex)
            {
                ex.Handle((inner) => inner is TaskCanceledException);
            }
        }
        public int WorkerCount()
        {
            lock (workers)
                return workers.Count;
        }
        public void AdjustWorkerCount(int count)
        {
            SetWorkerCount(count);
        }
        public int QueuedTaskCount()
        {
            if (disposed)
                return 0;
            return taskQueue.Count;
        }
        private void WorkerLoop()
        {
            // Thread-pool threads keep their names; other threads get the table string, prefixed
            // with threadName when one was given.
            if (!Thread.CurrentThread.IsThreadPoolThread && string.IsNullOrEmpty(Thread.CurrentThread.Name))
            {
                string name = StringTable.ejz(10086);
                if (!string.IsNullOrEmpty(namePrefix))
                    name = namePrefix + name;
                Thread.CurrentThread.Name = name;
            }
            isWorkerThread.Value = true;
            try
            {
                // The loop ends once adding is completed and the queue is empty, or on
                // cancellation, whose exception is swallowed below.
                foreach (Task t in taskQueue.GetConsumingEnumerable(cancellationToken))
                {
                    // Any completed task is taken as a sentinel from SetWorkerCount: it is not
                    // run, and this worker ends.
                    if (t.IsCompleted)
                        break;
                    TryExecuteTask(t);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetWorkerCount(int count)
        {
            if (count < 1)
                throw new ArgumentException(StringTable.ejz(10138), StringTable.ejz(10232));
            lock (workers)
            {
                // Workers already sent a sentinel are leaving, so only the others count.
                int live = workers.Count - retiring;
                // Example: five workers with two retiring leave three live. A count of five starts
                // two more workers; a count of one queues two sentinels and raises retiring to
                // four.
                if (count > live)
                {
                    for (int current = live; current < count; current++)
                    {
                        var worker = new Task(WorkerLoop, TaskCreationOptions.LongRunning);
                        // The continuation is attached before Start, so it runs whenever this
                        // worker ends.
                        worker.ContinueWith(RemoveWorker);
                        workers.Add(worker);
                        worker.Start();
                    }
                }
                else if (count < live)
                {
                    int excess = live - count;
                    retiring += excess;
                    for (int i = 0; i < excess; i++)
                        QueueTask(Task.FromResult(0));
                }
            }
        }
        private void RemoveWorker(Task worker)
        {
            // Until the token is cancelled or adding completes, a worker ends only on a sentinel.
            lock (workers)
                if (workers.Remove(worker) && retiring > 0)
                    retiring--;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IEnumerable<Task> GetScheduledTasks()
        {
            // Returns a copy of the queue's current contents, including any pending sentinels.
            return taskQueue.ToArray();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void QueueTask(Task task)
        {
            try
            {
                // Add blocks while a bounded queue is full; a cancelled token drops only a task that
                // is already complete, any other ends faulted instead of never running.
                taskQueue.Add(task, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                if (!task.IsCompleted)
                    throw;
            }
        }
        void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            if (disposed)
                return;
            // Adding is completed first so that workers finish the tasks already queued and then
            // leave their loop; the queue is disposed only after they are gone.
            taskQueue.CompleteAdding();
            WaitForCompletionAsync().Wait();
            taskQueue.Dispose();
            // From here on, QueuedTaskCount returns zero instead of reading the disposed queue.
            disposed = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Tasks run only on workers, never inline on the thread that waits on them or queues
            // them.
            return false;
        }

        private readonly CancellationToken cancellationToken;
        private readonly string namePrefix;
        /// <summary>
        /// True only on threads that are running WorkerLoop.
        /// </summary>
        private readonly ThreadLocal<bool> isWorkerThread;
        private readonly BlockingCollection<Task> taskQueue;
        private readonly List<Task> workers;
        /// <summary>
        /// Number of workers still in the list that have been sent a sentinel but not yet removed.
        /// </summary>
        private int retiring;
        private bool disposed;
    }
}
