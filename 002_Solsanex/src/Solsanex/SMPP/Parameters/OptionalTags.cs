/*
 * Two-byte tag codes for SMPP optional parameters, with the ushort base type matching the tag
 * width. The builders accept these through AddParameter(OptionalTags, byte[]), while the UInt16
 * overloads allow tags that are not in this list. Members are not in numeric order: MessagePayload
 * 0x0424 and the SAR, more-messages and message-state tags come after ItsSessionInfo 0x1383, so
 * the list should not be assumed to be sorted.
 */
namespace Solsanex.SMPP.Parameters
{
    public enum OptionalTags : ushort
    { 
        DestAddrSubunit = 0x0005,
        DestNetworkType = 0x0006,
        DestBearerType = 0x0007,
        DestTelematicsId = 0x0008,        
        SourceAddrSubunit = 0x000D,
        SourceNetworkType = 0x000E,
        SourceBearerType = 0x000F,
        SourceTelematicsId = 0x0010,
        QosTimeToLive = 0x0017,
        PayloadType = 0x0019,
        AdditionalStatusInfoText = 0x001D,
        ReceiptedMessageId = 0x001E,
        MsMsgWaitFacilities = 0x0030,
        PrivacyIndicator = 0x0201,
        SourceSubaddress = 0x0202,
        DestSubaddress = 0x0203,
        UserMessageReference = 0x0204,
        UserResponseCode = 0x0205,
        SourcePort = 0x020A,
        DestinationPort = 0x020B,
        LanguageIndicator = 0x020D,
        SCInterfaceVersion = 0x0210,
        CallbackNumPresInd = 0x0302,
        CallbackNumAtag = 0x0303,
        NumberOfMessages = 0x0304,
        CallbackNum = 0x0381,
        DpfResult = 0x0420,
        SetDpf = 0x0421,
        MSAvailabilityStatus = 0x0422,
        NetworkErrorCode = 0x0423,
        DeliveryFailureReason = 0x0425,
        UssdServiceOp = 0x0501,
        DisplayTime = 0x1201,
        SmsSignal = 0x1203,
        MSValidity = 0x1204,
        AlertOnMessageDelivery = 0x130C,
        ItsReplyType = 0x1380,
        ItsSessionInfo = 0x1383,
        MessagePayload = 0x0424,
        /// <summary>
        /// By value, SARReferenceNumber 0x020C falls between DestinationPort 0x020B and
        /// LanguageIndicator 0x020D, despite its position here.
        /// </summary>
        SARReferenceNumber = 0x020C,
        SARTotalSegments = 0x020E,
        SARSequenceNumber = 0x020F,
        MoreMessagesToSend = 0x0426,
        MessageState = 0x0427,
    }
}
