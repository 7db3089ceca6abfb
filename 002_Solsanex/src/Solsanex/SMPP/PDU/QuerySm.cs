using Solsanex.SMPP.Common;
using SourceAddressContracts;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// query_sm: asks the state of a previously submitted message.
    /// </summary>
    public class QuerySm : SmppRequest<QuerySmResp>, ISourceAddressHolder
    {
        public QuerySm(SmppHeader header) : base(header)
        {
        }

        public QuerySm() : this(new SmppHeader(CommandSet.QuerySm, CommandStatus.ESME_ROK, 0))
        {
        }

        public string MessageId { get; set; }

        public SmeAddress SourceAddress { get; set; }
    }
}
