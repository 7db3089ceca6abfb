namespace Solsanex.SMPP.Metrics
{
    /// <summary>
    /// Represents some metrics about sending requests where it is used to wait for a responses.
    /// </summary>
    public interface ISmppRequestMetrics : ISmppMessageMetrics, ISmppMetric
    {
        /// <summary>
        /// Gets a number of requests that are waiting for a response.
        /// </summary>
        long WaitingForResponse { get; }

        /// <summary>
        /// Gets the metrics about a response time.
        /// </summary>
        IElapsedTimeMetrics ResponseTime { get; }

        /// <summary>
        /// Gets the snapshot of the current message metrics.
        /// </summary>
        ISmppRequestMetrics Snapshot();
    }
}
