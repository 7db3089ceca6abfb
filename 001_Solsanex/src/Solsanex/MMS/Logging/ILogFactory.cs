/*
 * Hands out an ILog for a given logger name string.
 */
namespace Solsanex.MMS.Logging
{
    public interface ILogFactory
    {        
        ILog GetLogger(string loggerName);
    }
}
