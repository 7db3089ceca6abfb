using Solsanex.SMPP.Common;
using Solsanex.SMPP.Parameters;
using CodingContracts;
using DestinationAddressContracts;
using ParameterContracts;
using SourceAddressContracts;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// data_sm: a message in either direction whose content travels in TLVs (message_payload).
    /// </summary>
    public class DataSm : SmppRequest<DataSmResp>, ISourceAddressHolder, IDestinationAddressHolder, IParameterHolder, IDataCodingProvider, IConcatenation
    {
        public DataSm(SmppHeader header) : base(header)
        {
            Parameters = new TLVCollection();
        }

        public DataSm() : this(new SmppHeader(CommandSet.DataSm, CommandStatus.ESME_ROK, 0))
        {
        }

        public string ServiceType { get; set; }

        public SmeAddress SourceAddress { get; set; }

        public SmeAddress DestinationAddress { get; set; }

        public byte EsmClass { get; set; }

        public byte RegisteredDelivery { get; set; }

        public DataCodings DataCoding { get; set; }

        public TLVCollection Parameters { get; set; }

        /// <summary>
        /// Message type: bits 2 to 5 of esm_class.
        /// </summary>
        public MessageTypes MessageType
        {
            get { return (MessageTypes)(EsmClass & 0x3C); }
            set { EsmClass = (byte)((EsmClass & ~0x3C) | ((byte)value & 0x3C)); }
        }

        /// <summary>
        /// The segment this message is of a long one (SAR TLVs), or null.
        /// </summary>
        public Concatenation Concatenation
        {
            get { return Concatenation.FromParameters(this); }
        }
    }
}
