/*
 * Provides an asynchronous auto-reset signal, guarded by a monitor on the waiter queue. WaitAsync
 * either uses up a stored signal and returns a completed task, or queues a pending task. Release
 * completes the oldest pending task first, or stores one signal. Dispose cancels every task still
 * queued.
 */
namespace Concurrency
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    internal class AsyncLock : IDisposable
    {
        private static readonly Task<bool> completedTask;
        private readonly Queue<TaskCompletionSource<bool>> waiters;
        /// <summary>
        /// Holds at most one stored release. Two Releases with no waiters leave it true only once,
        /// so just one later WaitAsync completes immediately.
        /// </summary>
        private bool signaled;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task WaitAsync()
        {
            Task task;
            lock (this.waiters)
            {
                if (this.signaled)
                {
                    this.signaled = false;
                    task = completedTask;
                }
                else
                {
                    TaskCompletionSource<bool> item = new TaskCompletionSource<bool>();
                    this.waiters.Enqueue(item);
                    task = item.Task;
                }
            }
            return task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Release()
        {
            TaskCompletionSource<bool> tcs = null;
            lock (this.waiters)
            {
                if (this.waiters.Count > 0)
                {
                    tcs = this.waiters.Dequeue();
                }
                else if (!this.signaled)
                {
                    this.signaled = true;
                }
            }
            if (tcs != null)
            {
                // Completed outside the lock because continuations may run inline, and they would
                // otherwise run while the lock is held.
                tcs.SetResult(true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            lock (this.waiters)
            {
                while (this.waiters.Count > 0)
                {
                    // Awaiting a cancelled waiter throws TaskCanceledException.
                    this.waiters.Dequeue().SetCanceled();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static AsyncLock()
        {
            // One shared completed task, so the signaled path allocates nothing.
            completedTask = Task.FromResult<bool>(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AsyncLock()
        {
            this.waiters = new Queue<TaskCompletionSource<bool>>();
        }
    }
}
