using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Task helpers.
    /// </summary>
    internal static class TaskEx
    {
        /// <summary>
        /// Completes when every task has ended, whatever its outcome; it never throws.
        /// </summary>
        internal static Task WhenAllCompleted(IList<Task> tasks)
        {
            return Task.WhenAll(tasks).ContinueWith(t => { }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
