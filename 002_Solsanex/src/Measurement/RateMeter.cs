using System.Diagnostics;
using System.Threading;
using Solsanex.SMPP.Common;


namespace Measurement
{

    /// <summary>
    /// Class for controlling transactions by rate.
    /// </summary>
    internal class RateMeter
    {

        #region Fields

        /// <summary>
        /// Guards both limit and the stopwatch, so reads, writes and measurements never interleave.
        /// </summary>
        private readonly object lockObj;

        /// <summary>
        /// Holds the LimitRate as object. The check against LimitRate.NoLimit is therefore a
        /// reference comparison.
        /// </summary>
        private object limit;

        private readonly Stopwatch timer;

        #endregion Fields



        #region Properties

        /// <summary>
        /// Gets or sets the limiting rate.
        /// </summary>
        public LimitRate Limit
        {
            get
            {
                LimitRate limitRate;
                var  lockWasTaken = false;

                try
                {
                    Monitor.Enter(lockObj, ref lockWasTaken);

                    limitRate = (LimitRate)limit;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(lockObj);
                }

                return limitRate;
            }

            set
            {
                var lockWasTaken = false;

                try
                {
                    Monitor.Enter(lockObj, ref lockWasTaken);

                    this.limit = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(lockObj);
                }
            }
        }

        #endregion Properties



        #region Methods

        /// <summary>
        /// Constructs a new instance of <see cref="RateMeter"/>.
        /// </summary>
        public RateMeter()
        {
            lockObj = new object();
            Limit = LimitRate.NoLimit;
            timer = new Stopwatch();
        }

        #region Description
        /// <summary>
        /// Tries to makes a transaction.
        /// </summary>
        /// <returns>
        /// If transaction can be made it returns <b>true</b> and <b>false</b> otherwise.
        /// </returns>
        #endregion Description
        public bool IsOverRate()
        {
            var lockWasTaken = false;
            bool result;

            try
            {
                Monitor.Enter(lockObj, ref lockWasTaken);
                // Only the NoLimit instance itself skips measuring; an equal but separate
                // LimitRate is still measured.
                if (limit == LimitRate.NoLimit)
                    result = true;

                else
                {
                    // Measures the gap since the previous call, then restarts the stopwatch so the
                    // next call measures from now. On the very first call the stopwatch has never
                    // run, ticks is 0, and the call always passes.
                    timer.Stop();
                    var elapsedRate = new LimitRate(1, timer.Elapsed);
                    var ticks = timer.ElapsedTicks;
                    timer.Reset();
                    timer.Start();

                    // The result is false only when the single call in the elapsed interval beats
                    // the allowed rate; true means the call may proceed.
                    if (ticks > 0 && elapsedRate.IsFasterThan((LimitRate)limit))
                        result = false;
                    else
                        result = true;
                }
            }
            finally
            {
                if (lockWasTaken)
                    Monitor.Exit(lockObj);
            }

            return result;
        }

        #endregion Methods

    }

}
