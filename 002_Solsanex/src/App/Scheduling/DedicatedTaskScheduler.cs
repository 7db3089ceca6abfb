using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using StripedTasks;

namespace App.Scheduling
{
    /// <summary>
    /// cf http://stackoverflow.com/questions/2737896/best-practices-long-running-task-with-worker-thread
    /// </summary>
    class DedicatedTaskScheduler : TaskScheduler, IDisposable
    {
        readonly CancellationToken _Token;
        readonly string _Name;
        readonly BlockingCollection<Task> _Collection;
        readonly ThreadLocal<Boolean> _IsWorkerThread;
        readonly Task _Task;
        bool _Disposed;

        public DedicatedTaskScheduler(CancellationToken token, int boundedTasksCapacity = 0, string name = null)
        {
            _IsWorkerThread = new ThreadLocal<bool>(false);
            _Token = token;
            _Name = name;
            // A capacity of zero or less means the queue is unbounded; with a bound, QueueTask
            // blocks while the queue is full.
            if (boundedTasksCapacity > 0)
                _Collection = new BlockingCollection<Task>(new StripedTaskCollection(2), boundedTasksCapacity);
            else
                _Collection = new BlockingCollection<Task>(new StripedTaskCollection(2));
            _Task = new Task(ExecuteLoop, TaskCreationOptions.LongRunning);
            _Task.Start();
        }

        public int GetPendingCount()
        {
            if (_Disposed)
                return 0;
            return _Collection.Count;
        }

        private void ExecuteLoop()
        {
            Thread currentThread = Thread.CurrentThread;
            // Only a dedicated, still unnamed thread is renamed, since the name of a thread can be
            // set only once.
            if (!currentThread.IsThreadPoolThread && String.IsNullOrEmpty(currentThread.Name))
            {
                String threadName = "#";
                if (!String.IsNullOrEmpty(_Name))
                    threadName = _Name + threadName;
                Thread.CurrentThread.Name = threadName;
            }
            // Marks the current thread as this scheduler's worker; the flag is per thread and
            // stays false on every other thread.
            _IsWorkerThread.Value = true;

            try
            {
                // loop indefinitely, or until the token is canceled.
                foreach (var task in _Collection.GetConsumingEnumerable(_Token))
                {
                    TryExecuteTask(task);
                }
            }
            catch (OperationCanceledException) { } // still stop processing on a cancellation exception
        }

        /// <summary>
        /// A single consumer thread runs tasks strictly one after another.
        /// </summary>
        public override int MaximumConcurrencyLevel { get { return 1; } }
        protected override IEnumerable<Task> GetScheduledTasks() { return _Collection.ToArray(); }

        // Attempt to add the task to the underlying collection.  If cancellation
        // has been requested, eat the exception for a completed task.
        protected override void QueueTask(Task task)
        {
            // Once the token is cancelled, a task added here is never queued: one that is already
            // complete is dropped silently, any other ends faulted instead of never running.
            try { _Collection.Add(task, _Token); }
            catch (OperationCanceledException) { if (!task.IsCompleted) throw; }
        }

        /// <summary>
        /// Inlining is refused, so every task runs on the worker thread in queue order.
        /// </summary>
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return false; }

        // Try to clean up if we haven't already been disposed.
        private void DisposeCore(bool disposing)
        {
            if (disposing && !_Disposed)
            {
                // Marking the queue complete first lets a waiting consumer finish instead of
                // blocking for ever; the queue is disposed only once the consumer has run what is
                // left, unless it is the consumer itself that disposes.
                _Collection.CompleteAdding();
                if (!_IsWorkerThread.Value)
                    _Task.Wait();
                _Collection.Dispose();
                _Disposed = true;
            }
        }

        public void Dispose()
        {
            DisposeCore(true);
            GC.SuppressFinalize(this);
        }

        public Task GetConsumerTask()
        {
            return _Task;
        }
    }
}
