/*
 * Logger contract: check IsEnabled for a level, then Write message, exception and arguments.
 */
using System;

namespace Solsanex.MMS.Logging
{
    public interface ILog
    {        
        bool IsEnabled(LogLevel level);
        void Write(LogLevel level, string message, Exception ex, params object[] args);
    }
}
