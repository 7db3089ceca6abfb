using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// Response to a query_sm.
    /// </summary>
    public class QuerySmResp : SmppResponse<QuerySm>
    {
        public QuerySmResp(SmppHeader header) : base(header)
        {
        }

        public QuerySmResp(QuerySm request) : this(new SmppHeader(request.Header))
        {
            Request = request;
        }

        public string MessageId { get; set; }

        /// <summary>
        /// final_date: when the message reached its final state, or empty.
        /// </summary>
        public string FinalDateString { get; set; }

        public MessageState MessageState { get; set; }

        public byte ErrorCode { get; set; }
    }
}
