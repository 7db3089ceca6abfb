namespace Solsanex.MMS.Logging
{
    public partial class ConsoleLogger
    {
        /// <summary>
        /// Stores the logger name and the minimum level it was given.
        /// </summary>
        public ConsoleLogger(string loggerName, LogLevel minLevel)
        {
            Name = loggerName;
            this.minLevel = minLevel;
        }
    }
}
