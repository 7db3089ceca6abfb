namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// State of an SMPP session.
    /// </summary>
    public enum ConnectionStatus
    {
        /// <summary>No connection.</summary>
        Closed = 0,
        /// <summary>Connected, not bound.</summary>
        Open,
        /// <summary>Bound.</summary>
        Bound,
        /// <summary>Outbind received.</summary>
        Outbound,
    }

    /// <summary>
    /// The bind mode of a session.
    /// </summary>
    public enum ConnectionMode
    {
        None = 0,
        Transmitter,
        Receiver,
        Transceiver,
    }
}
