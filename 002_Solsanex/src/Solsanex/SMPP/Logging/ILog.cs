using System;

namespace Solsanex.SMPP.Logging
{
    public interface ILog
    {
        /// <summary>
        /// Defines whether a logging is enabled.
        /// </summary>
        /// <param name="level"></param>
        bool IsEnabled(LogLevel level);
        /// <summary>
        /// Writes a message log.
        /// </summary>
        /// <param name="level">Defines log level.</param>
        /// <param name="message">The message format string.</param>
        /// <param name="ex">The exception object if log is about exception.</param>
        /// <param name="args">An arguments array.</param>
		void Write(LogLevel level, string message, Exception ex, params object[] args);
    }
}
