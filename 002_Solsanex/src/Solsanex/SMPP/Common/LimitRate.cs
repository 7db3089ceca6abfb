using System;
using System.Diagnostics;
using System.Threading;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Specifies maximum rate for the events.
    /// </summary>
    public class LimitRate
    {
        /// <summary>
        /// Represents a limit of events to occurance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int occurrences;

        /// <summary>
        /// Represents a TimeSpan limit unit.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TimeSpan timeUnit;

        /// <summary>
        /// Minimum time between throttled events.
        /// </summary>
        private double minInterval;

        /// <summary>
        /// Represent no event limit.
        /// </summary>
        public static LimitRate NoLimit;

        /// <summary>
        /// Represents the time unit in milliseconds.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int timeUnitMilliseconds;

        /// <summary>
        /// Gets or sets the events limit.
        /// </summary>
        /// <value>Events occurance.</value>
        public int Occurrences
        {
            get
            {
                return occurrences;
            }
            set
            {
                occurrences = value;
            }
        }

        /// <summary>
        /// Gets the the unit of the event limit.
        /// </summary>
        /// <value>The <see cref="TimeSpan"/> object.</value>
        public TimeSpan TimeUnit
        {
            get
            {
                return timeUnit;
            }
            set
            {
                timeUnit = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LimitRate"/> class.
        /// </summary>
        /// <param name="occurrences">The event limit.</param>
        /// <param name="timeUnit">The unit limit.</param>
        /// <exception cref="ArgumentOutOfRangeException">Value is out of range.</exception>
        public LimitRate(int occurrences, TimeSpan timeUnit)
        {
            // Each event must be at least minInterval milliseconds after the previous one.
            minInterval = 0.0;
            if (occurrences <= 0)
            {
                throw new ArgumentOutOfRangeException("occurrences", "Value should be greater than zero.");
            }
            // Duration returns the absolute value, so only a negative time unit differs from it.
            if (timeUnit != timeUnit.Duration())
            {
                throw new ArgumentOutOfRangeException("maxRate", "MaxRate is less than zero.");
            }
            // The upper bound equals uint.MaxValue milliseconds.
            if (timeUnit > TimeSpan.FromMilliseconds(4.294967295E+09))
            {
                throw new ArgumentOutOfRangeException("maxRate", "Everything is better that zero.");
            }
            Occurrences = occurrences;
            TimeUnit = timeUnit;
            // For example, 10 occurrences per 1 second gives 1000 / 10 = 100 ms between events.
            minInterval = timeUnit.TotalMilliseconds / occurrences;
            // A unit above int.MaxValue milliseconds, which the earlier check lets through, is held
            // as int.MaxValue milliseconds, so Convert.ToInt32 does not overflow.
            SetTimeUnitMilliseconds(Convert.ToInt32(Math.Min(timeUnit.TotalMilliseconds, int.MaxValue)));
        }

        /// <summary>
        /// Determines whether is the rate to slow based on the elapsed time between events.
        /// </summary>
        /// <param name="elapsed">Date and time between last event.</param>
        /// <returns>True if limit has been reached.</returns>
        public bool IsSlower(long elapsed)
        {
            // True when elapsed milliseconds are below the minimum interval, meaning the next
            // event would exceed the rate.
            return minInterval > elapsed;
        }

        /// <summary>
        /// Determines whether instance of <see cref="LimitRate"/> object is faster that provided object. 
        /// </summary>
        /// <param name="rate">The <see cref="LimitRate"/> object.</param>
        /// <returns>True if faster than parameter.</returns>
        public bool IsFasterThan(LimitRate rate)
        {
            // A smaller minimum interval means more events fit in the same time.
            return minInterval < rate.minInterval;
        }

        /// <summary>
        /// Gets the time unit in milliseconds.
        /// </summary>
        internal int GetTimeUnitMilliseconds()
        {
            return timeUnitMilliseconds;
        }

        /// <summary>
        /// Sets the time unit in milliseconds.
        /// </summary>
        private void SetTimeUnitMilliseconds(int value)
        {
            timeUnitMilliseconds = value;
        }

        /// <summary>
        /// Throttle the request to required rate based on previous time elapsed.
        /// </summary>
        /// <param name="cancellationToken">A token whose cancellation ends the wait.</param>
        /// <param name="elapsed">Time elapsed from previous event.</param>
        /// <remarks>This method should be called right before the event occurs.</remarks>
        internal void Throttle(CancellationToken cancellationToken, double elapsed)
        {
            if (elapsed < minInterval)
            {
                // Waits only the remaining part of the interval; with minInterval 100 and elapsed
                // 30 it waits 70 ms. Convert.ToInt32 rounds to the nearest whole millisecond.
                int millisecondsTimeout = Convert.ToInt32(minInterval - elapsed);
                // WaitOne returns early when the token is cancelled, so cancellation ends the wait
                // without throwing.
                cancellationToken.WaitHandle.WaitOne(millisecondsTimeout);
            }
        }

        /// <summary>
        /// Converts double value to LimitRate object.
        /// </summary>
        /// <param name="rate">The rate of events per second.</param>
        /// <returns></returns>
        public static implicit operator LimitRate(double rate)
        {
            // Treats a rate near zero as no limit instead of building a limit that the constructor
            // would reject.
            if (Math.Abs(rate) < 1E-06)
            {
                return NoLimit;
            }
            // Fractional rates are rounded to whole events per second; a rate that rounds to zero
            // or is negative makes the constructor throw.
            return new LimitRate(Convert.ToInt32(rate), TimeSpan.FromSeconds(1.0));
        }

        /// <summary>
        /// Converts a <see cref="LimitRate"/> object to double value.
        /// </summary>
        /// <param name="rate">The <see cref="LimitRate"/> object.</param>
        /// <returns></returns>
        public static implicit operator double(LimitRate rate)
        {
            // Converts the minimum interval in milliseconds back to events per second; no limit
            // converts back to zero, as zero converts to no limit.
            if (ReferenceEquals(rate, NoLimit))
            {
                return 0.0;
            }
            return 1000.0 / rate.minInterval;
        }

        /// <summary>
        /// Initializes the <see cref="LimitRate"/> class.
        /// </summary>
        static LimitRate()
        {
            // int.MaxValue events over int.MaxValue milliseconds gives a 1 ms minimum interval,
            // and the unit stays within the Int32 conversion range.
            NoLimit = new LimitRate(int.MaxValue, TimeSpan.FromMilliseconds(2.147483647E+09));
        }
    }
}
