namespace Solsanex.SMPP.Metrics
{
    /// <summary>
    /// Represents an elapsed time metrics.
    /// </summary>
    public interface IElapsedTimeMetrics
    {
        /// <summary>
        /// Gets the minimum of the values since the last reset.
        /// </summary>
        int Minimum { get; }

        /// <summary>
        /// Gets the average value since the last reset.
        /// </summary>
        double Average { get; }

        /// <summary>
        /// Gets the maximum value since the last reset.
        /// </summary>
        int Maximum { get; }

        /// <summary>
        /// Gets the snapshot of the current elapsed time metrics.
        /// </summary>
        IElapsedTimeMetrics Snapshot();
    }
}
