/*
 * Returns a new NullLogger for every request and ignores the name.
 */
using System.Runtime.CompilerServices;

namespace Solsanex.MMS.Logging
{
    public class NullLogFactory : ILogFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ILog GetLogger(string loggerName)
        {
            return new NullLogger();
        }
    }
}
