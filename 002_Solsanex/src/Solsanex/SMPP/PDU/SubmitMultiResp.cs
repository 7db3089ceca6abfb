using System.Collections.Generic;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Parameters;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// Response to a submit_multi: the message id and the destinations that failed.
    /// </summary>
    public class SubmitMultiResp : SmppResponse<SubmitMulti>
    {
        public SubmitMultiResp(SmppHeader header) : base(header)
        {
            // Both lists start empty; with no failures, UnsuccessfulDeliveries stays empty.
            UnsuccessfulDeliveries = new List<UnsuccessfulDelivery>();
            Parameters = new TLVCollection();
        }

        /// <summary>
        /// The header comes from the request's header, and the request is linked.
        /// </summary>
        public SubmitMultiResp(SubmitMulti request) : this(new SmppHeader(request.Header))
        {
            Request = request;
        }

        public string MessageId { get; set; }

        public List<UnsuccessfulDelivery> UnsuccessfulDeliveries { get; set; }

        public TLVCollection Parameters { get; set; }
    }
}
