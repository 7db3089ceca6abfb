using System.Runtime.CompilerServices;

namespace Solsanex.SMPP.Logging
{
    /// <summary>
    /// Holds one process-wide factory; a logger fetched before SetLoggerFactory keeps coming from
    /// the old factory.
    /// </summary>
    public abstract class LogManager
    {
        private static ILogFactory _logFactory;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static LogManager()
        {
            // Default factory, so GetLogger works even if no factory is ever set.
            _logFactory = new NullLogFactory();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog GetLogger(string loggerName)
        {
            return _logFactory.GetLogger(loggerName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog GetLogger<T>()
        {
            // Names the logger by the type's full name, including its namespace.
            return _logFactory.GetLogger(typeof(T).FullName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLoggerFactory(ILogFactory logFactory)
        {
            // Passing null restores the discarding factory rather than leaving a null factory.
            _logFactory = logFactory ?? new NullLogFactory();
        }
    }
}
