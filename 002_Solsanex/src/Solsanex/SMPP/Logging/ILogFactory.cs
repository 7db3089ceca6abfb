/*
 * Hands out an ILog for a logger name, through which callers write messages at a LogLevel.
 */
namespace Solsanex.SMPP.Logging
{
    public interface ILogFactory
    {
        ILog GetLogger(string loggerName);
    }
}
