namespace Solsanex.SMPP.PDU {

using System;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Encodings;
using SourceAddressContracts;
using UserDataContracts;

/// <summary>
/// replace_sm PDU.
/// The replace_sm request is designed to facilitate the replacement of a
/// previously submitted message that is still pending delivery.
/// This command is used by an ESME to request replacement of a short message
/// previously submitted to the MC and scheduled or pending delivery.
/// The ESME should set various parameters in the PDU to the values to which
/// they should be replaced.
/// The matching algorithm used by the MC to establish which pending short
/// message is to be replaced, is made based on the source TON, NPI and address
/// as well as the message_id. The original source address and message_id must
/// be provided in the replace_sm PDU.
/// New values for the short_message and registered_delivery parameters are
/// optional. If they are not provided in the replace_sm PDU, then the existing
/// values will be retained.
/// </summary>
public class ReplaceSm : SmppRequest<ReplaceSmResp>, ISourceAddressHolder, IUserDataHolder
{
    #region Fields

    /// <summary>
    /// The MC assigned and original message_id of the short message submitted
    /// earlier (NULL terminated string).
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string messageId;

    /// <summary>
    /// The original source address of the short message to be replaced.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private SmeAddress sourceAddress;

    /// <summary>
    /// Indicate the new schedule_delivery_time of the message. If not supplied,
    /// this field is left NULL (an empty C-Octet String in this case) and the
    /// SMSC will retain the existing schedule_delivery_time.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string scheduledDeliveryTime;

    /// <summary>
    /// indicate the new validit_period of the message. If not supplied, this
    /// field is left NULL (an empty C-Octet String in this case) and the SMSCwill
    /// set the message to expire after a pre-defined default period.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string validityPeriod;

    /// <summary>
    /// indicate the new short message registered_delivery flag.
    /// Indicates whether an SMSC delivery receipt and/or SME acknowledgement
    /// will be returned for the SMS Message. Note that this is for the message
    /// currently being submitted. Refer to appendix B for allowed values.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private byte registeredDelivery;

    /// <summary>
    /// Default SMT(sm_default_msg_id) Message Identifier. Indicates the canned
    /// (standard) short message.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private byte defaultMessageId;

    /// <summary>
    /// The short_message of a SMS.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private UserData userData;
    #endregion


    /// <summary>
    /// Initializes a new instance of the <see cref="ReplaceSm"/> class.
    /// </summary>
    /// <param name="header">The header.</param>
    public ReplaceSm(SmppHeader header) : base(header)
    {
        // A UserData is created here so that UserData starts non-null; GetShortMessageBytes reads
        // its ShortMessage and Headers.
        this.UserData = new UserData();
    }

    /// <summary>
    /// Initializes a new replace_sm request.
    /// </summary>
    public ReplaceSm() : this(new SmppHeader(CommandSet.ReplaceSm, CommandStatus.ESME_ROK, 0))
    {
    }

    #region Properties
    /// <summary>
    /// Gets or sets the message_id.
    /// The MC assigned and original message_id of the short message submitted
    /// earlier (NULL terminated string).
    /// </summary>
    /// <value>The message_id.</value>
    public string MessageId
    {
        get { return this.messageId; }
        set { this.messageId = value; }
    }

    /// <summary>
    /// Gets or sets the source address.
    /// The original source address of the short message to be replaced.
    /// </summary>
    /// <value>The source address.</value>
    public SmeAddress SourceAddress
    {
        get { return this.sourceAddress; }
        set { this.sourceAddress = value; }
    }

    /// <summary>
    /// Gets or sets the scheduled delivery time.
    /// Indicate the new schedule_delivery_time of the message. If not supplied,
    /// this field is left NULL (an empty C-Octet String in this case) and the
    /// SMSC will retain the existing schedule_delivery_time.
    /// </summary>
    /// <value>The scheduled delivery time.</value>
    public string ScheduledDeliveryTime
    {
        get { return this.scheduledDeliveryTime; }
        set { this.scheduledDeliveryTime = value; }
    }

    /// <summary>
    /// Gets or sets the validity period.
    /// indicate the new validit_period of the message. If not supplied, this
    /// field is left NULL (an empty C-Octet String in this case) and the SMSCwill
    /// set the message to expire after a pre-defined default period.
    /// </summary>
    /// <value>The validity period.</value>
    public string ValidityPeriod
    {
        get { return this.validityPeriod; }
        set { this.validityPeriod = value; }
    }

    /// <summary>
    /// Gets or sets the registered delivery.
    /// indicate the new short message registered_delivery flag.
    /// Indicates whether an SMSC delivery receipt and/or SME acknowledgement
    /// will be returned for the SMS Message. Note that this is for the message
    /// currently being submitted. Refer to appendix B for allowed values.
    /// </summary>
    /// <value>The registered delivery.</value>
    public byte RegisteredDelivery
    {
        get { return this.registeredDelivery; }
        set { this.registeredDelivery = value; }
    }

    /// <summary>
    /// Gets or sets the default message id.
    /// Default SMT(sm_default_msg_id) Message Identifier. Indicates the canned
    /// (standard) short message.
    /// </summary>
    /// <value>The default message id.</value>
    public byte DefaultMessageId
    {
        get { return this.defaultMessageId; }
        set { this.defaultMessageId = value; }
    }

    /// <summary>
    /// The short_message of a SMS.
    /// </summary>
    [Obsolete("Use the method replaceSm.GetMessageText(client.EncodingMapper)")]
    public string MessageText
    {
        get
        {
            // The bytes come from ShortMessage, or from the message_payload parameter when
            // ShortMessage is null or empty.
            var bytes = this.GetShortMessageBytes();

            // When neither ShortMessage nor message_payload holds data, the text is null rather
            // than an empty string.
            if( bytes == null )
                return null;

            // The encoding is resolved from the default mapper together with the data coding and
            // the user data headers, not from any client mapper.
            var encoding = this.CreateEncoding();

            // Only the primary encoding of the resolved pair is used to decode the bytes.
            return encoding.PrimaryEncoding.GetString( bytes );
        }
    }
    /// <summary>
    /// Gets or sets the user data pdu.
    /// </summary>
    /// <value>The user data pdu.</value>
    [Obsolete("Use UserData property instead.")]
    public UserData UserDataPdu
    {
        get { return this.UserData; }
        set { this.UserData = value; }
    }

    /// <summary>
    /// Setting this to null makes GetShortMessageBytes fall back to the message_payload parameter.
    /// </summary>
    public UserData UserData
    {
        get { return this.userData; }
        set { this.userData = value; }
    }


    /// <summary>
    /// Gets or sets the expected SMSC receipt value.
    /// The value is stored in a property (RegisteredDelivery) in bit 0 and bit 1.
    /// </summary>
    /// <value>The SMSC receipt value.</value>
    public SMSCDeliveryReceipt SMSCReceipt
    {
        get  {
            // Only bits 0 and 1 are read, so the other registered_delivery flags never leak into
            // this value.
            return (SMSCDeliveryReceipt)(RegisteredDelivery & 0x03);
        }
        set{
            // Bits 0 and 1 are cleared before the value is OR-ed in, so going from 0x01 to 0x02
            // leaves 0x02 and the other registered_delivery flags stay.
            RegisteredDelivery = (byte)((RegisteredDelivery & ~0x03) | Convert.ToByte(value));
        }
    }

    /// <summary>
    /// Gets or sets the sme acknowledgement.
    /// </summary>
    /// <value>The sme acknowledgement.</value>
    public SMEAcknowledgement Acknowledgement
    {
        // Bits 2 and 3 are masked in place without shifting, so the enum values must already be
        // 0x04, 0x08 or 0x0C.
        get { return (SMEAcknowledgement)(RegisteredDelivery & 0x0C); }
        // Like SMSCReceipt, the earlier acknowledgement bits are cleared before the value is set.
        set { RegisteredDelivery = (byte)((RegisteredDelivery & ~0x0C) | Convert.ToByte(value)); }
    }

    /// <summary>
    /// Gets or sets the notification.
    /// </summary>
    /// <value>The notification.</value>
    public IntermediateNotification Notification
    {
        // Only bit 4 is tested, and the result is either 0 or 0x10.
        get { return (IntermediateNotification)(RegisteredDelivery & 0x10); }
        // Assigning a cleared notification clears bit 4.
        set { RegisteredDelivery = (byte)((RegisteredDelivery & ~0x10) | Convert.ToByte(value)); }
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Returns a <see cref="string"/> that represents the ReplaceSm PDU string.
    /// </summary>
    /// <returns>A <see cref="string"/> that represents this instance.</returns>
    public override string ToString()
    {
        // Only the header, the source address and the message_id are shown. The text and the
        // schedule are left out.
        return string.Format( "ReplaceSm: Header: {0}, Source: {1}, MessageId: {2}", this.Header, this.SourceAddress, this.MessageId );
    }
    #endregion
}
}
