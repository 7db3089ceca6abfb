namespace Solsanex.SMPP.Metrics
{
    /// <summary>
    /// Represents some general message metrics.
    /// </summary>
    public interface ISmppMessageMetrics : ISmppMetric
    {
        /// <summary>
        /// Gets number of all the messages from the last reset.
        /// </summary>
        long Total { get; }

        /// <summary>
        /// Gets number of current messages per second.
        /// </summary>
        double PerSecond { get; }

        /// <summary>
        /// Gets average number of messages per second from the last reset.
        /// </summary>
        double AvgPerSecond { get; }

        /// <summary>
        /// Gets the snapshot of the current message metrics.
        /// </summary>
        ISmppMessageMetrics Snapshot();
    }
}
