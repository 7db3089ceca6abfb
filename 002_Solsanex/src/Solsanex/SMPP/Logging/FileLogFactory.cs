/*
 * Factory that hands every requested logger the same file path and minimum level, and passes the
 * logger name through as the third argument.
 */
namespace Solsanex.SMPP.Logging
{
    public class FileLogFactory : ILogFactory
    {
        private readonly string _fileName;
        private readonly LogLevel _minLevel;

        public FileLogFactory(string filePath, LogLevel minLevel)
        {
            _fileName = filePath;
            _minLevel = minLevel;
        }

        public ILog GetLogger(string loggerName)
        {
            return new FileLogger(_fileName, _minLevel, loggerName);
        }
    }
}
