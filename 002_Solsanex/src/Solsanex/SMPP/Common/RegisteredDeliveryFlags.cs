namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// SMSC delivery receipt: bits 0 and 1 of registered_delivery.
    /// </summary>
    public enum SMSCDeliveryReceipt : byte
    {
        NotRequested = 0x00,
        SuccessOrFailure = 0x01,
        Failure = 0x02,
    }

    /// <summary>
    /// SME originated acknowledgement: bits 2 and 3 of registered_delivery.
    /// </summary>
    public enum SMEAcknowledgement : byte
    {
        NotRequested = 0x00,
        Delivery = 0x04,
        Manual = 0x08,
        DeliveryAndManual = 0x0C,
    }

    /// <summary>
    /// Intermediate notification: bit 4 of registered_delivery.
    /// </summary>
    public enum IntermediateNotification : byte
    {
        NotRequested = 0x00,
        Requested = 0x10,
    }
}
