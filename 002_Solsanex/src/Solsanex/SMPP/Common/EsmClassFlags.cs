namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// GSM network specific features: bits 6 and 7 of esm_class.
    /// </summary>
    public enum GSMSpecificFeatures : byte
    {
        No = 0x00,
        UDHI = 0x40,
        ReplyPath = 0x80,
        UDHIandReplyPath = 0xC0,
    }

    /// <summary>
    /// Message type: bits 2 to 5 of esm_class.
    /// </summary>
    public enum MessageTypes : byte
    {
        Default = 0x00,
        SMSCDeliveryReceipt = 0x04,
        SMEDeliveryAcknowledgement = 0x08,
        SMEManualUserAcknowledgement = 0x10,
        ConversationAbort = 0x18,
        IntermediateDeliveryNotification = 0x20,
    }
}
