using Solsanex.SMPP.Common;
using SourceAddressContracts;
using DestinationAddressContracts;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// cancel_sm: cancels one or more previously submitted messages still pending delivery.
    /// </summary>
    public class CancelSm : SmppRequest<CancelSmResp>, ISourceAddressHolder, IDestinationAddressHolder
    {
        public CancelSm(SmppHeader header) : base(header)
        {
        }

        /// <summary>
        /// A new request starts with status ESME_ROK and 0 as the header's last argument.
        /// </summary>
        public CancelSm() : this(new SmppHeader(CommandSet.CancelSm, CommandStatus.ESME_ROK, 0))
        {
        }

        public string ServiceType { get; set; }

        /// <summary>
        /// The id of the submitted message to cancel.
        /// </summary>
        public string MessageId { get; set; }

        public SmeAddress SourceAddress { get; set; }

        public SmeAddress DestinationAddress { get; set; }
    }
}
