/*
 * Holds a delay, millisecondsUntilExpiry, computed once in the constructor as the window's
 * milliseconds divided by the interval, and makes callers wait out whatever part of that delay has
 * not yet passed. Throttle blocks on the cancellation token's wait handle, ThrottleAsync returns a
 * Task.Delay, and both return at once when the elapsed time already meets the delay. A double
 * converts to a limiter with a one-second window, and a limiter converts back to its delay.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RateLimiting
{
    /// <exclude />
    internal class RateLimiter
    {
        /// <summary>
        /// Shared limiter whose delay is int.MaxValue ms divided by int.MaxValue, that is 1 ms; the
        /// double conversion returns it for values within 0.000001 of zero.
        /// </summary>
        public static readonly RateLimiter Infinite;

        private int limit;
        private TimeSpan window;
        private double millisecondsUntilExpiry;
        private int windowMilliseconds;

        static RateLimiter()
        {
            Infinite = new RateLimiter(int.MaxValue, TimeSpan.FromMilliseconds(int.MaxValue));
        }

        public RateLimiter(int intervalMs, TimeSpan due)
        {
            if (intervalMs <= 0)
                throw new ArgumentOutOfRangeException("intervalMs", "Interval must be at least 1 ms");

            if (due != due.Duration())
                throw new ArgumentOutOfRangeException("due", "Due time must not be negative");

            if (due > TimeSpan.FromMilliseconds(uint.MaxValue))
                throw new ArgumentOutOfRangeException("due", "Due time must not be greater than uint.MaxValue milliseconds");

            SetLimit(intervalMs);
            SetWindow(due);
            // Example: intervalMs 250 with a one-second window gives 1000 / 250 = 4 ms.
            millisecondsUntilExpiry = due.TotalMilliseconds / intervalMs;
            SetAvailable(Convert.ToInt32(due.TotalMilliseconds));
        }

        public static implicit operator RateLimiter(double millisecondsInterval)
        {
            return Math.Abs(millisecondsInterval) < .000001 ? Infinite : new RateLimiter(Convert.ToInt32(millisecondsInterval), TimeSpan.FromSeconds(1));
        }

        public static implicit operator double(RateLimiter m)
        {
            return m.millisecondsUntilExpiry;
        }

        public int GetLimit()
        {
            return limit;
        }

        public void SetLimit(int value)
        {
            limit = value;
        }

        public TimeSpan GetWindow()
        {
            return window;
        }

        public void SetWindow(TimeSpan value)
        {
            window = value;
        }

        public bool ExceedsMs(long milliseconds)
        {
            return millisecondsUntilExpiry > milliseconds;
        }

        public bool IsFasterThan(RateLimiter another)
        {
            return millisecondsUntilExpiry < another.millisecondsUntilExpiry;
        }

        internal int GetAvailable()
        {
            return windowMilliseconds;
        }

        private void SetAvailable(int value)
        {
            windowMilliseconds = value;
        }

        internal void Throttle(CancellationToken token, double milliseconds)
        {
            int diff;

            if (milliseconds < millisecondsUntilExpiry)
            {
                diff = Convert.ToInt32(millisecondsUntilExpiry - milliseconds);
                // Waits the remainder, e.g. a delay of 4 with 1 ms elapsed waits 3 ms; cancelling
                // the token ends the wait early.
                token.WaitHandle.WaitOne(diff);
            }
        }

        internal Task ThrottleAsync(double milliseconds)
        {
            // A completed task means no further delay is needed.
            if (milliseconds >= millisecondsUntilExpiry)
                return Task.FromResult(0);

            var delay = Convert.ToInt32(millisecondsUntilExpiry - milliseconds);
            return Task.Delay(delay);
        }
    }
}
