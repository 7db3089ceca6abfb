/*
 * Creates a new ConsoleLogger on each GetLogger call, each using the minimum level fixed when the
 * factory was built.
 */
namespace Solsanex.MMS.Logging
{
    public class ConsoleLogFactory : ILogFactory
    {
        private LogLevel minLevel;

        public ConsoleLogFactory(LogLevel minLevel)
        {
            this.minLevel = minLevel;
        }

        public ILog GetLogger(string loggerName)
        {
            return new ConsoleLogger(loggerName, minLevel);
        }
    }
}
