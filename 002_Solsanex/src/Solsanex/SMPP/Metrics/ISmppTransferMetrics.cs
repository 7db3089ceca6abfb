namespace Solsanex.SMPP.Metrics
{
    /// <summary>
    /// Represents some general metrics about transferring requests and responses.
    /// </summary>
    public interface ISmppTransferMetrics : ISmppMetric
    {
        /// <summary>
        /// Gets the count of messages in the pending queue.
        /// </summary>
        long InQueue { get; }

        /// <summary>
        /// Gets the requests related metrics.
        /// </summary>
        ISmppRequestMetrics Requests { get; }

        /// <summary>
        /// Gets the responses related metrics.
        /// </summary>
        ISmppMessageMetrics Responses { get; }

        /// <summary>
        /// Gets the total number of messages transferred.
        /// </summary>
        long Total { get; }

        /// <summary>
        /// Gets the snapshot of the current message metrics.
        /// </summary>
        ISmppTransferMetrics Snapshot();
    }
}
