namespace Solsanex.SMPP.Multimedia
{
    /// <summary>
    /// The MMS delivery status.
    /// </summary>
    public enum MMSStatus
    {
        /// <summary>
        /// Indicates that the message has expired.
        /// </summary>
        Expired = 128,

        /// <summary>
        /// Indicates that the user already retrieved this message.
        /// </summary>
        Retrieved = 129,

        /// <summary>
        /// Indicates that the receiving client could not process the content.
        /// </summary>
        Rejected = 130,

        /// <summary>
        /// Indicates that the notification was received but the message will be retrieved later.
        /// </summary>
        Deferred = 131,

        /// <summary>
        /// Indicates that the PLMN could not establish the identity of the subscriber of receiving client.
        /// </summary>
        Unrecognised = 132,

        /// <summary>
        /// Indicates that the PLMN faced an unspecified issue preventing the delivery of this message.
        /// </summary>
        Indeterminate = 133,

        /// <summary>
        /// Indicates that receiving client forwarded the message to third parties.
        /// </summary>
        Forwarded = 134,
    }
}
