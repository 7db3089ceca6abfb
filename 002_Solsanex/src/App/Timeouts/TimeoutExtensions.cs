/*
 * Limits how long a caller waits on a task by racing it against a timer delay. Both WithTimeout
 * overloads throw TimeoutException when the timer wins. WithTimeoutResponse returns a caller-built
 * fallback instead. None of them cancels the wrapped task, which keeps running.
 * RegisterCancellation completes a TaskCompletionSource when a token fires, and ObserveFaults
 * consumes a faulted task's exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Timeouts
{
    static class TimeoutExtensions
    {
        internal static async Task<T> WithTimeout<T>(this Task<T> task, TimeSpan timeout)
        {
            using (var cts = new CancellationTokenSource())
            {
                #pragma warning disable 4014
                // WhenAny completes with whichever task finishes first, so anything other than the
                // wrapped task means the delay expired first.
                if (await Task.WhenAny(task, Task.Delay(timeout, cts.Token)) != task)
                    throw new TimeoutException("The operation has timed out.");
                // Cancelling here stops the pending delay timer once the wrapped task has won the
                // race.
                cts.Cancel();
                #pragma warning restore 4014
                // The task has already finished, so this await returns at once, giving its result
                // or rethrowing its exception.
                return await task;
            }
        }

        internal static async Task WithTimeout(this Task task, TimeSpan timeout)
        {
            using (var cts = new CancellationTokenSource())
            {
                #pragma warning disable 4014
                if (await Task.WhenAny(task, Task.Delay(timeout, cts.Token)) != task)
                    throw new TimeoutException("The operation has timed out.");
                cts.Cancel();
                #pragma warning restore 4014
                await task;
            }
        }

        internal static IDisposable RegisterCancellation<T>(this TaskCompletionSource<T> tcs, CancellationToken token, Func<T> getResult)
        {
            if(getResult == null)
                throw new ArgumentNullException(nameof(getResult));
            // TrySetResult does nothing if the source is already complete, and disposing the
            // returned registration removes the callback.
            return token.Register(() => tcs.TrySetResult(getResult()));
        }

        internal static async Task<TResponse> WithTimeoutResponse<TResponse>(this Task<TResponse> task, TimeSpan timeout, Func<TResponse> responseBuilder)
        {
            if (responseBuilder == null)
                throw new ArgumentNullException(nameof(responseBuilder));

            using (var cts = new CancellationTokenSource())
            {
                #pragma warning disable 4014
                if (await Task.WhenAny(task, Task.Delay(timeout, cts.Token)) != task)
                    return responseBuilder();
                cts.Cancel();
                #pragma warning restore 4014
                return await task;
            }
        }

        internal static void ObserveFaults(this Task task)
        {
            // Reading the exception marks a faulted task observed; a continuation alone does not.
            task.ContinueWith((t) =>
            {
                var ignored = t.Exception;
            }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
