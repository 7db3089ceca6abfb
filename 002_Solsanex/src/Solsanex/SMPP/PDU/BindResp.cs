using Solsanex.SMPP.Common;
using Solsanex.SMPP.Parameters;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// Response to a bind.
    /// </summary>
    public class BindResp : SmppResponse<Bind>
    {
        /// <summary>
        /// Parameters starts empty, never null.
        /// </summary>
        public BindResp(SmppHeader header) : base(header)
        {
            Parameters = new TLVCollection();
        }

        /// <summary>
        /// The header is built from the request's header, and the request is linked.
        /// </summary>
        public BindResp(Bind request) : this(new SmppHeader(request.Header))
        {
            Request = request;
        }

        public string SystemId { get; set; }

        public TLVCollection Parameters { get; set; }
    }
}
