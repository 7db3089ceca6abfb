namespace Solsanex.SMPP.Utilities
{
    /// <summary>
    /// Texts of the metrics written to the log.
    /// </summary>
    internal static class LoggerStrings
    {
        /// <summary>{0}: total messages, {1}: average per second.</summary>
        internal const string MessageTotalPerSecondMetrics = "Total: {0}, average per second: {1:F2}";
    }
}
