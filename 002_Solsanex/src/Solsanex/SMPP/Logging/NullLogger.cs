/*
 * An ILog that discards everything: IsEnabled reports false for every level, and Write ignores its
 * arguments, so nothing is recorded.
 */
namespace Solsanex.SMPP.Logging
{
	using System;
	using System.Runtime.CompilerServices;

	public class NullLogger : ILog
	{
		#region Public Methods and Operators

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsEnabled(LogLevel level)
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Write(LogLevel level, string message, Exception ex, params object[] args)
		{
		}

		#endregion
	}
}
