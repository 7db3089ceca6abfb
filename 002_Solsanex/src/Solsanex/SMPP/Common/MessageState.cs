namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// SMPP v3.4 message_state values (query_sm_resp, message_state TLV, delivery receipts).
    /// </summary>
    public enum MessageState : byte
    {
        Enroute = 1,
        Delivered = 2,
        Expired = 3,
        Deleted = 4,
        Undeliverable = 5,
        Accepted = 6,
        Unknown = 7,
        Rejected = 8,
    }
}
