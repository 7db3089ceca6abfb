namespace Solsanex.MMS.Logging
{
    /// <summary>
    /// A list of log levels that can be used to specify which log level you want a given appender to receive.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// The maximum possible logging level.
        /// </summary>
        All = 0,

        /// <summary>
        /// The finest granularity logging level. This level produces lots of
        /// logged information, which is useful for debugging.
        /// </summary>
        Verbose,

        /// <summary>
        /// A commonly used level for debugging log messages.
        /// </summary>
        Debug,

        /// <summary>
        /// A commonly used level for informational logging messages.
        /// </summary>
        Info,

        /// <summary>
        /// A commonly used level for messages that may indicate a problem ahead.
        /// </summary>
        Warning,

        /// <summary>
        /// A commonly used level for messages that indicate an error in the application.
        /// </summary>
        Error,

        /// <summary>
        /// A commonly used level for messages that indicate a fatal error in the application.
        /// </summary>
        Fatal,

        /// <summary>
        /// Strips all logging.
        /// </summary>
        Off
    }
}
