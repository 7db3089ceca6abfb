/*
 * Paces successive calls against a target rate held in Current, which starts as Infinite. Both
 * HasChanged and ThrottleAsync stop one shared stopwatch, build a one-unit sample from the elapsed
 * time, and restart it. Each call therefore measures from the previous call of either method.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using RateValue = RateLimiting.RateLimiter;

namespace Throttling2
{
	internal class RateLimiter
	{
		private readonly object syncRoot;

		private readonly Stopwatch stopwatch;

		private RateValue current;

		public RateValue Current
		{
			get
			{
				lock (syncRoot)
				{
					return current;
				}
			}
			set
			{
				lock (syncRoot)
				{
					current = value;
				}
			}
		}

		public RateLimiter()
		{
			syncRoot = new object();
			Current = RateValue.Infinite;
			stopwatch = new Stopwatch();
		}

		public bool HasChanged()
		{
			lock (syncRoot)
			{
				// ReferenceEquals matches only the Infinite instance itself, not some other value
				// equal to it.
				if (ReferenceEquals(current, RateValue.Infinite))
				{
					return true;
				}
				stopwatch.Stop();
				RateValue sample = new RateValue(1, stopwatch.Elapsed);
				long ticks = stopwatch.ElapsedTicks;
				stopwatch.Reset();
				stopwatch.Start();
				// On the first timed call the stopwatch has never run, so ticks is zero and
				// isFaster is false.
				bool isFaster = ticks > 0L && sample.IsFasterThan(current);
				if (isFaster)
				{
					return false;
				}
				return true;
			}
		}

		public Task ThrottleAsync()
		{
			if (ReferenceEquals(Current, RateValue.Infinite))
			{
				return Task.FromResult<int>(0);
			}
			stopwatch.Stop();
			RateValue sample = new RateValue(1, stopwatch.Elapsed);
			long ticks = stopwatch.ElapsedTicks;
			double elapsedMilliseconds = stopwatch.ElapsedMilliseconds;
			stopwatch.Reset();
			stopwatch.Start();
			bool isFaster = ticks > 0L && sample.IsFasterThan(Current);
			if (!isFaster)
			{
				return Task.FromResult<int>(0);
			}
			// The delay is Current converted to a double, minus the elapsed milliseconds: 100 and
			// 30 give a 70 ms wait.
			int delay = Convert.ToInt32((double)Current - elapsedMilliseconds);
			return Task.Delay(delay);
		}
	}
}
