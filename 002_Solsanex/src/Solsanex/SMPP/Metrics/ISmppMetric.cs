namespace Solsanex.SMPP.Metrics
{
    /// <summary>
    /// Represents a single SMPP metric.
    /// </summary>
    public interface ISmppMetric
    {
        /// <summary>
        /// Reset all the values.
        /// </summary>
        void Reset();
    }
}
