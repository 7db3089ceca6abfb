/*
 * Hands out FileLogger instances that all receive the same file path and minimum level given at
 * construction, differing only in logger name.
 */
namespace Solsanex.MMS.Logging
{
    public class FileLogFactory : ILogFactory
    {
        private readonly string filePath;

        private readonly LogLevel minLevel;

        public FileLogFactory(string filePath, LogLevel minLevel)
        {
            this.filePath = filePath;
            this.minLevel = minLevel;
        }

        public ILog GetLogger(string loggerName)
        {
            return new FileLogger(filePath, minLevel, loggerName);
        }
    }
}
