using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using Solsanex.SMPP.Common;


namespace Throttling
{

    /// <summary>
    /// Represents a semaphore that will timeout the slots after specified period.
    /// </summary>
    internal class ConcurrencyGate : IDisposable
    {

        #region Fields

        private readonly SemaphoreSlim     semaphore;
        private readonly ConcurrentQueue<int> tickEntries;
        private readonly Timer timer;

        private bool disposed;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LimitRate limitRate;

        #endregion Fields



        #region Properties

        public LimitRate Limit
        {
            get
            {
                return limitRate;
            }

            private set
            {
                limitRate = value;
            }
        }

        #endregion Properties



        #region Constructors

        #region Description
        /// <summary>
        /// Initializes a new instance of <see cref="ConcurrencyGate"/>.
        /// </summary>
        /// <param name="limitRate">
        /// See <see cref="Limit"/>.
        /// </param>
        #endregion Description
        public ConcurrencyGate(LimitRate limitRate)
        {
            this.Limit = limitRate;

            // Initial and maximum counts are both Occurrences. Each Release is paired with one
            // queued entry, so the count never goes above the maximum.
            semaphore = new SemaphoreSlim(limitRate.Occurrences, limitRate.Occurrences);
            tickEntries = new ConcurrentQueue<int>();

            // One-shot timer with an infinite period. The callback re-arms it through Change, so
            // callbacks run one after another and never overlap.
            timer = new Timer(onTimerCallback, null, limitRate.GetTimeUnitMilliseconds(), Timeout.Infinite);
        }

        #endregion Constructors



        #region Methods

        private void onTimerCallback(object state)
        {
            // Dispose takes the same lock, so a callback already running finishes first and a
            // later one finds the semaphore and timer disposed and does nothing.
            lock (semaphore)
            {
                if (disposed)
                    return;

                int tick;

                // Comparing by subtraction keeps working when Environment.TickCount wraps past
                // int.MaxValue, because the difference stays small and keeps its sign. Entries are due
                // in the order they were queued, so the loop stops at the first one that is not yet
                // due.
                while (tickEntries.TryPeek(out tick) && tick - Environment.TickCount <= 0)
                {
                    semaphore.Release();
                    tickEntries.TryDequeue(out tick);
                }

                int waitInMiliseconds;

                // Re-arm for the earliest remaining due time; with an empty queue, wait one full
                // GetTimeUnitMilliseconds interval instead.
                if (tickEntries.TryPeek(out tick))
                    waitInMiliseconds = tick - Environment.TickCount;
                else
                    waitInMiliseconds = Limit.GetTimeUnitMilliseconds();

                // Change rejects negative values other than -1, and an overdue entry could produce
                // one; 0 makes the timer fire right away.
                if (waitInMiliseconds < 0)
                    waitInMiliseconds = 0;

                timer.Change(waitInMiliseconds, Timeout.Infinite);
            }
        }

        #region Description
        /// <summary>
        /// Tries to enter the semaphore.
        /// </summary>
        /// <param name="millisecondsTimeout">
        /// The number of milliseconds to wait. If this value is 0, the method returns immediately.
        /// Specify Infinite to wait indefinitely.
        /// </param>
        /// <returns>
        /// true if entry obtained successfully.
        /// </returns>
        #endregion Description
        public bool TryAcquire(int millisecondsTimeout)
        {
            if (millisecondsTimeout < -1)
                throw new ArgumentOutOfRangeException(nameof(millisecondsTimeout));

            ThrowIfDisposed();

            // -1 blocks until a slot frees; 0 only checks and returns.
            bool entryTaken = semaphore.Wait(millisecondsTimeout);

            if (entryTaken)
            {
                // A release time is recorded only for a successful entry, so every queued tick
                // stands for exactly one held slot. Example: TickCount 1000 plus 500 gives a
                // release at 1500.
                int ticksTillRelease = Environment.TickCount + Limit.GetTimeUnitMilliseconds();
                tickEntries.Enqueue(ticksTillRelease);
            }

            return entryTaken;
        }

        #region Description
        /// <summary>
        /// Enters the semaphore only when a free slot is available at the moment of the call.
        /// </summary>
        /// <returns>
        /// true if entry obtained successfully.
        /// </returns>
        #endregion Description
        public bool TryAcquireImmediately()
        {
            // Returns false without waiting when no slot is free at the moment of the call, even if
            // another thread takes the last one after this check.
            if (semaphore.CurrentCount == 0)
                return false;

            return TryAcquire(0);
        }

        #region Description
        /// <summary>
        /// Tries to enter the semaphore within the specified timeout.
        /// </summary>
        /// <param name="timeout">
        /// The time to wait.
        /// </param>
        /// <returns>
        /// true if entry obtained successfully.
        /// </returns>
        #endregion Description
        public bool TryAcquire(TimeSpan timeout)
        {
            // The cast drops fractional milliseconds. Timeout.InfiniteTimeSpan converts to -1 and
            // waits indefinitely.
            return TryAcquire((int)timeout.TotalMilliseconds);
        }

        #region Description
        /// <summary>
        /// Blocks current thread until entry obtained.
        /// </summary>
        #endregion Description
        public void Acquire()
        {
            // The result is ignored because an infinite wait only returns after a slot has been
            // taken.
            TryAcquire(-1);
        }

        #region Description
        /// <summary>
        /// Throws <see cref="ObjectDisposedException"/> when this instance is disposed.
        /// </summary>
        #endregion Description
        private void ThrowIfDisposed()
        {
            if (disposed)
                throw new ObjectDisposedException(GetType().FullName);
        }

        #region Description
        /// <summary>
        /// Dispose <see cref="ConcurrencyGate"/>.
        /// </summary>
        #endregion Description
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Description
        /// <summary>
        /// Dispose <see cref="ConcurrencyGate"/>.
        /// </summary>
        #endregion Description
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // disposed is set only on this path, so ThrowIfDisposed keeps passing after
            // Dispose(false).
            if (disposing)
            {
                lock (semaphore)
                {
                    semaphore.Dispose();
                    timer.Dispose();
                    disposed = true;
                }
            }
        }

        #endregion Methods

    }

}
