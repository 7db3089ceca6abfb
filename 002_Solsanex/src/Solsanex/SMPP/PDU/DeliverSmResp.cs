using Solsanex.SMPP.Common;
using Solsanex.SMPP.Parameters;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// Response to a deliver_sm.
    /// </summary>
    public class DeliverSmResp : SmppResponse<DeliverSm>
    {
        public DeliverSmResp(SmppHeader header) : base(header)
        {
            // Parameters starts empty, never null.
            Parameters = new TLVCollection();
        }

        /// <summary>
        /// The header comes from the request's header, and the request is linked.
        /// </summary>
        public DeliverSmResp(DeliverSm request) : this(new SmppHeader(request.Header))
        {
            Request = request;
        }

        public TLVCollection Parameters { get; set; }
    }
}
