/*
 * Runs asynchronous jobs one at a time, and hands a caller the job already running under the same
 * name instead of starting a duplicate. Each public method calls a core method that takes a
 * one-slot semaphore, returns the pending task or waits for it and starts a new one, then releases
 * the semaphore; Unwrap flattens the resulting task of a task. The last task and its name are only
 * touched while the semaphore is held, apart from construction.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Locking
{
    class KeyedAsyncLock
    {
        Task lastTask;
        string lastName;
        readonly SemaphoreSlim gate;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KeyedAsyncLock()
        {
            this.gate = new SemaphoreSlim(1, 1);

            // A completed task as the starting value means the first call never matches a pending
            // job, and its await returns at once.
            this.lastTask = Task.FromResult(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<T> RunExclusiveAsync<T>(string name, Func<Task<T>> taskFunction)
        {
            return RunExclusiveCoreAsync(name, taskFunction).Unwrap();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<Task<T>> RunExclusiveCoreAsync<T>(string name, Func<Task<T>> taskFunction)
        {
            await this.gate.WaitAsync().ConfigureAwait(false);

            try
            {
                // For example, two calls named "sync" arriving while a "sync" job runs both get
                // that same task, while a "load" call waits for it to finish.
                if (!this.lastTask.IsCompleted && this.lastName == name)
                    return (Task<T>)(this.lastTask);

                // Awaiting inside the semaphore makes every later caller queue behind this wait;
                // a previous job that faulted or was canceled has already reported that to its own
                // caller, so it does not keep the new job from starting.
                try
                {
                    await this.lastTask.ConfigureAwait(false);
                }
                catch
                {
                }

                // Task.Run starts the function on the thread pool and unwraps its Task<T>, so the
                // result completes when the job's own task does.
                var result = Task.Run(taskFunction);

                this.lastName = name;
                this.lastTask = result;

                return result;
            }
            finally
            {
                // Releasing in finally means a thrown exception cannot leave the semaphore held
                // and block every later caller.
                this.gate.Release();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task RunExclusiveNoResultAsync(string name, Func<Task> taskFunction)
        {
            return RunExclusiveNoResultCoreAsync(name, taskFunction).Unwrap();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<Task> RunExclusiveNoResultCoreAsync(string name, Func<Task> taskFunction)
        {
            await this.gate.WaitAsync().ConfigureAwait(false);

            try
            {
                if (!this.lastTask.IsCompleted && this.lastName == name)
                    return this.lastTask;

                try
                {
                    await this.lastTask.ConfigureAwait(false);
                }
                catch
                {
                }

                this.lastTask = Task.Run(taskFunction);
                this.lastName = name;

                return this.lastTask;
            }
            finally
            {
                this.gate.Release();
            }
        }
    }
}
