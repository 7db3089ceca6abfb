/*
 * Members take implicit values 0 to 7, from All through Off.
 */
namespace Solsanex.SMPP.Logging
{
    public enum LogLevel
    {
        All,
        Verbose,
        Debug,
        Info,
        Warning,
        Error,
        Fatal,
        Off,
    }
}
