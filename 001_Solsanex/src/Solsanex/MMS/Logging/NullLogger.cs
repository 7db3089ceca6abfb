/*
 * An ILog that reports every level as disabled and discards every Write call, so nothing it
 * receives is logged.
 */
using System;
using System.Runtime.CompilerServices;

namespace Solsanex.MMS.Logging
{
    public class NullLogger : ILog
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEnabled(LogLevel level)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Write(LogLevel level, string message, Exception ex, params object[] args)
        {
        }
    }
}
