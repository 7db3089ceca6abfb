namespace Solsanex.SMPP.Metrics
{
    /// <summary>
    /// Represents some general metrics for a client, made of the sent and received <see cref="ISmppTransferMetrics"/>.
    /// </summary>
    public interface ISmppClientMetrics : ISmppMetric
    {
        /// <summary>
        /// Gets the SMPP as a provider related transfer metrics.
        /// </summary>
        /// <remarks>
        /// These metrics is about requests and responses sent by local object.
        /// </remarks>
        ISmppTransferMetrics Sent { get; }

        /// <summary>
        /// Gets the SMPP as a consumer related transfer metrics.
        /// </summary>
        /// <remarks>
        /// These metrics is about requests and responses received by local object
        /// </remarks>
        ISmppTransferMetrics Received { get; }

        /// <summary>
        /// Gets the snapshot of the current client metrics.
        /// </summary>
        ISmppClientMetrics Snapshot();
    }
}
