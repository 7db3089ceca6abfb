using Solsanex.SMPP.Common;
using Solsanex.SMPP.Parameters;
using CodingContracts;
using DestinationAddressContracts;
using ParameterContracts;
using ReceiptContracts;
using SourceAddressContracts;
using UserDataContracts;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// deliver_sm: a short message or a delivery receipt from the SMSC to the ESME.
    /// </summary>
    public class DeliverSm : SmppRequest<DeliverSmResp>, ISourceAddressHolder, IDestinationAddressHolder, IUserDataHolder, IParameterHolder, IDataCodingProvider, IConcatenation, IReceiptHolder
    {
        public DeliverSm(SmppHeader header) : base(header)
        {
            UserData = new UserData();
            Parameters = new TLVCollection();
        }

        public DeliverSm() : this(new SmppHeader(CommandSet.DeliverSm, CommandStatus.ESME_ROK, 0))
        {
        }

        public string ServiceType { get; set; }

        public SmeAddress SourceAddress { get; set; }

        public SmeAddress DestinationAddress { get; set; }

        public byte EsmClass { get; set; }

        public byte ProtocolId { get; set; }

        public byte PriorityFlag { get; set; }

        public byte RegisteredDelivery { get; set; }

        public DataCodings DataCoding { get; set; }

        public UserData UserData { get; set; }

        public TLVCollection Parameters { get; set; }

        /// <summary>
        /// The delivery receipt this message carries, or null for an ordinary message.
        /// </summary>
        public Receipt Receipt { get; set; }

        /// <summary>
        /// GSM network specific features: bits 6 and 7 of esm_class.
        /// </summary>
        public GSMSpecificFeatures MessageFeature
        {
            get { return (GSMSpecificFeatures)(EsmClass & 0xC0); }
        }

        /// <summary>
        /// Message type: bits 2 to 5 of esm_class.
        /// </summary>
        public MessageTypes MessageType
        {
            get { return (MessageTypes)(EsmClass & 0x3C); }
            set { EsmClass = (byte)((EsmClass & ~0x3C) | ((byte)value & 0x3C)); }
        }

        public Concatenation Concatenation
        {
            get { return Concatenation.FromMessage(this); }
        }
    }
}
