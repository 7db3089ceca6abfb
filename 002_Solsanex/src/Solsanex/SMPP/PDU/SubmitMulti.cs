using System.Collections.Generic;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Parameters;
using CodingContracts;
using DestinationListContracts;
using ParameterContracts;
using SourceAddressContracts;
using UserDataContracts;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// submit_multi: a short message for several destinations (SME addresses or distribution lists).
    /// </summary>
    public class SubmitMulti : SmppRequest<SubmitMultiResp>, ISourceAddressHolder, IDestinationAddressesHolder, IUserDataHolder, IParameterHolder, IDataCodingProvider, IConcatenation
    {
        public SubmitMulti(SmppHeader header) : base(header)
        {
            // The collections start empty, so callers can add without null checks.
            DestinationAddresses = new List<IAddress>();
            UserData = new UserData();
            Parameters = new TLVCollection();
        }

        public SubmitMulti() : this(new SmppHeader(CommandSet.SubmitMulti, CommandStatus.ESME_ROK, 0))
        {
        }

        public string ServiceType { get; set; }

        public SmeAddress SourceAddress { get; set; }

        /// <summary>
        /// Entries may be SME addresses or distribution lists.
        /// </summary>
        public IList<IAddress> DestinationAddresses { get; set; }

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
            // 0xC0 keeps bits 6 and 7. For example, EsmClass 0x43 gives 0x40.
            get { return (GSMSpecificFeatures)(EsmClass & 0xC0); }
        }

        public Concatenation Concatenation
        {
            // Worked out from the current message on every read, never stored.
            get { return Concatenation.FromMessage(this); }
        }
    }
}
