/*
 * Defines MMS and MM7 value sets. The enums in Solsanex.MMS and MessageClass mostly number their
 * members from 0x80 upward, so every value fits in one byte, while the other MM7 enums take
 * implicit values counting from zero. ContentClass also maps its members to lowercase strings for
 * XML serialization.
 */
using System;

namespace Solsanex.MMS
{
    [Serializable]
    public enum MessageTypes
    {
        SendRequest = 0x80,
        SendConf = 0x81,
        NotificationInd = 0x82,
        NotifyrespInd = 0x83,
        RetrieveConf = 0x84,
        AcknowledgeInd = 0x85,
        DeliveryInd = 0x86,
    }

    [Serializable]
    public enum Priorities
    {
        /// <summary>
        /// None = 0 lies outside the 0x80 run and is the enum's default value.
        /// </summary>
        None = 0,
        Low = 0x80,
        Normal = 0x81,
        /// <summary>
        /// 130 is 0x82, continuing the run after Normal at 0x81.
        /// </summary>
        High = 130
    }

    [Serializable]
    public enum ResponseStatuses
    {
        Ok = 0x80,
        ErrorUnspecified = 0x81,
        ErrorServiceDenied = 130,
        ErrorMessageFormatCorrupt = 0x83,
        ErrorSendingAddressUnresolved = 0x84,
        ErrorMessageNotFound = 0x85,
        ErrorNetworkProblem = 0x86,
        ErrorBontentNotAccepted = 0x87,
        ErrorUnsupportedMessage = 0x88,
    }

    [Serializable]
    public enum Status
    {
        Expired = 0x80,
        Retrieved = 0x81,
        Rejected = 130,
        Deferred = 0x83,
        Unrecognised = 0x84
    }
}

namespace Solsanex.MMS.MM7
{
    [Serializable]
    public enum ChargedParty
    {
        Empty,
        Sender,
        Recipient,
        Both,
        Neither,
        ThirdParty
    }

    [Serializable]
    public enum MessageClass
    {
        Personal = 0x80,
        Advertisement = 0x81,
        Informational = 0x82,
        Auto = 0x83
    }

    public enum MMStatusExtensionType
    {
        None,
        RejectionByMMSRecipient,
        RejectionByOtherRS
    }

    [Serializable]
    public enum ContentClass
    {
        None,
        /// <summary>
        /// XmlSerializer writes and reads these strings instead of member names; None has no
        /// attribute, so it appears as "None".
        /// </summary>
        [System.Xml.Serialization.XmlEnum("text")]
        Text,
        [System.Xml.Serialization.XmlEnum("image-basic")]
        ImageBasic,
        [System.Xml.Serialization.XmlEnum("image-rich")]
        ImageRich,
        [System.Xml.Serialization.XmlEnum("video-basic")]
        VideoBasic,
        [System.Xml.Serialization.XmlEnum("video-rich")]
        VideoRich,
        [System.Xml.Serialization.XmlEnum("megapixel")]
        Megapixel,
        [System.Xml.Serialization.XmlEnum("content-basic")]
        ContentBasic,
        [System.Xml.Serialization.XmlEnum("content-rich")]
        ContentRich
    }

    public enum DeliveryStatus
    {
        /// <summary>
        /// Values count from 0 here, unlike Status where Expired is 0x80, so a numeric cast between
        /// the two does not match names.
        /// </summary>
        Expired,
        Retrieved,
        Rejected,
        Indeterminate,
        Forwarded,
        Unrecognised,
        Deferred,
        DeliveryConditionNotMet
    }

    public enum ReadStatus
    {
        Indeterminate,
        Read,
        Deleted
    }
}
