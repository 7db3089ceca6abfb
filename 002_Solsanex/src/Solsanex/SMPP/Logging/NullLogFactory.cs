/*
 * Each GetLogger call returns a new NullLogger that discards output and ignores the requested
 * name.
 */
namespace Solsanex.SMPP.Logging
{
	using System.Runtime.CompilerServices;

	public class NullLogFactory : ILogFactory
	{
		#region Public Methods and Operators

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ILog GetLogger(string loggerName)
		{
			return new NullLogger();
		}

		#endregion
	}
}
