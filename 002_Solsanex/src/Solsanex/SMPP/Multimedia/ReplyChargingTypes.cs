namespace Solsanex.SMPP.Multimedia
{
    /// <summary>
    /// Specifies reply charging mechanisms.
    /// </summary>
    public enum ReplyChargingTypes
    {
        /// <summary>
        /// No reply charging.
        /// </summary>
        None = 0,

        /// <summary>
        /// Reply charging with re-assignment  is allowed and is requested from the recipient.
        /// </summary>
        Requested = 0x80,

        /// <summary>
        /// Reply charging with re-assignment  is allowed, is requested from the recipient
        /// and is only for replies to the multimedia message.
        /// </summary>
        RequestedTextOnly = 0x81,

        /// <summary>
        /// Reply charging with re-assignment  is accepted for this message.
        /// </summary>
        Accepted = 0x82,

        /// <summary>
        /// Reply charging with re-assignment  is accepted for this message
        /// and is only for replies to the multimedia message.
        /// </summary>
        AcceptedTextOnly = 0x83,
    }
}
