/*
 * Writes one console line per log call whose level reaches the minimum. The line starts with a
 * header built from a table format string using the current time, level name, managed thread id
 * and logger name. The caller's message, formatted with its arguments, follows the header. If an
 * exception is passed, its text is appended after a separator.
 */
using System;
using System.Text;

namespace Solsanex.MMS.Logging
{
    public partial class ConsoleLogger : ILog
    {
        private readonly LogLevel minLevel;

        public string Name { get; private set; }

        public bool IsEnabled(LogLevel level)
        {
            // Relies on LogLevel's numeric order, so a level passes when it is equal to or above
            // minLevel.
            return level >= minLevel;
        }

        public void Write(LogLevel level, string message, Exception ex, params object[] args)
        {
            if (level < minLevel)
            {
                return;
            }
            int threadId = Environment.CurrentManagedThreadId;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat(Resources3.StringTable.cvp(27904), new object[4]
            {
                DateTime.Now,
                GetLevelName(level),
                threadId,
                Name
            });
            // The message is used as a composite format string, so literal braces in it must be
            // doubled or AppendFormat throws FormatException.
            stringBuilder.AppendFormat(message, args);
            if (ex != null)
            {
                stringBuilder.Append(Resources3.StringTable.cvp(27990));
                stringBuilder.Append(ex.ToString());
            }
            Console.WriteLine(stringBuilder.ToString());
        }

        private string GetLevelName(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Verbose:
                    return Resources3.StringTable.cvp(28088);
                case LogLevel.Debug:
                    return Resources3.StringTable.cvp(28074);
                case LogLevel.Info:
                    return Resources3.StringTable.cvp(28060);
                case LogLevel.Warning:
                    return Resources3.StringTable.cvp(28046);
                case LogLevel.Error:
                    return Resources3.StringTable.cvp(28032);
                case LogLevel.Fatal:
                    return Resources3.StringTable.cvp(28018);
                // Levels other than the six listed get an empty name rather than an exception.
                default:
                    return "";
            }
        }
    }
}
