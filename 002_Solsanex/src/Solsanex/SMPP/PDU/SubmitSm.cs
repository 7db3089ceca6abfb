using System;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Parameters;
using CodingContracts;
using DestinationAddressContracts;
using ParameterContracts;
using SourceAddressContracts;
using UserDataContracts;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// submit_sm: a short message from the ESME to the SMSC for one destination.
    /// </summary>
    public class SubmitSm : SmppRequest<SubmitSmResp>, ISourceAddressHolder, IDestinationAddressHolder, IUserDataHolder, IParameterHolder, IDataCodingProvider, IConcatenation
    {
        public SubmitSm(SmppHeader header) : base(header)
        {
            UserData = new UserData();
            Parameters = new TLVCollection();
        }

        public SubmitSm() : this(new SmppHeader(CommandSet.SubmitSm, CommandStatus.ESME_ROK, 0))
        {
        }

        public string ServiceType { get; set; }

        public SmeAddress SourceAddress { get; set; }

        public SmeAddress DestinationAddress { get; set; }

        public byte EsmClass { get; set; }

        public byte ProtocolId { get; set; }

        public byte PriorityFlag { get; set; }

        public string ScheduledDeliveryTime { get; set; }

        public string ValidityPeriod { get; set; }

        public byte RegisteredDelivery { get; set; }

        public byte ReplaceIfPresent { get; set; }

        public DataCodings DataCoding { get; set; }

        public byte DefaultMessageId { get; set; }

        public UserData UserData { get; set; }

        public TLVCollection Parameters { get; set; }

        /// <summary>
        /// GSM network specific features: bits 6 and 7 of esm_class.
        /// </summary>
        public GSMSpecificFeatures MessageFeature
        {
            get { return (GSMSpecificFeatures)(EsmClass & 0xC0); }
        }

        /// <summary>
        /// The SMSC delivery receipt requested: bits 0 and 1 of registered_delivery. Setting replaces those bits.
        /// </summary>
        public SMSCDeliveryReceipt SMSCReceipt
        {
            get { return (SMSCDeliveryReceipt)(RegisteredDelivery & 0x03); }
            set { RegisteredDelivery = (byte)((RegisteredDelivery & ~0x03) | Convert.ToByte(value)); }
        }

        /// <summary>
        /// The segment this message is of a long one, or null.
        /// </summary>
        public Concatenation Concatenation
        {
            get { return Concatenation.FromMessage(this); }
        }
    }
}
