/*
 * Console logging: the factory gives each named logger the same minimum level, and each logger
 * writes one line per enabled call to standard output. Each line starts with the local time, a
 * one-letter level code, the managed thread id and the logger name.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace Solsanex.SMPP.Logging
{
    public class ConsoleLogFactory : ILogFactory
    {
        private readonly LogLevel _minLevel;

        public ConsoleLogFactory(LogLevel minLevel)
        {
            _minLevel = minLevel;
        }

        public ILog GetLogger(string loggerName)
        {
            return new ConsoleLogger(loggerName, _minLevel);
        }
    }

    public class ConsoleLogger : ILog
    {
        private readonly LogLevel _minLevel;
        public string Name { get; private set; }

        public ConsoleLogger(string loggerName, LogLevel minLevel)
        {
            Name = loggerName;
            _minLevel = minLevel;
        }

        public bool IsEnabled(LogLevel level)
        {
            // This relies on the numeric order of LogLevel: a level passes when its value is at or
            // above the configured minimum.
            return level >= _minLevel;
        }

        public void Write(LogLevel level, String message, Exception ex, params object[] args)
        {
            StringBuilder sb = new StringBuilder();
            // The prefix looks like "14:03:07:125 [W] thread: 5 Session ", with a colon rather
            // than a dot before the milliseconds.
            sb.AppendFormat("{0:HH:mm:ss:fff} [{1}] thread: {2} {3} ", DateTime.Now, TranslateLevel(level), Thread.CurrentThread.ManagedThreadId, Name);
            if(IsEnabled(level))
            {
                // The message is used as a composite format string, so literal braces must be
                // doubled and every placeholder index must exist in args, or a FormatException is
                // thrown.
                sb.AppendFormat(message, args);

                if (ex != null)
                {
                    // The exception text goes on its own line after the message.
                    sb.Append("\r\n");
                    sb.Append(ex.ToString());
                }

                Console.WriteLine(sb.ToString());
            }

        }


        private string TranslateLevel(LogLevel level)
        {
            string res = "";

            // A level not listed here leaves res empty, so the prefix shows "[]".
            switch (level)
            {
                case LogLevel.Verbose:
                    res = "V";
                    break;
                case LogLevel.Debug:
                    res = "D";
                    break;
                case LogLevel.Info:
                    res = "I";
                    break;
                case LogLevel.Warning:
                    res = "W";
                    break;
                case LogLevel.Error:
                    res = "E";
                    break;
                case LogLevel.Fatal:
                    res = "F";
                    break;

            }
            return res;
        }
    }
}
