using Solsanex.SMPP.Common;
using Solsanex.SMPP.Parameters;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// Response to a data_sm.
    /// </summary>
    public class DataSmResp : SmppResponse<DataSm>
    {
        public DataSmResp(SmppHeader header) : base(header)
        {
            // Parameters starts empty, never null.
            Parameters = new TLVCollection();
        }

        /// <summary>
        /// The header comes from the request's header, and the request is linked.
        /// </summary>
        public DataSmResp(DataSm request) : this(new SmppHeader(request.Header))
        {
            Request = request;
        }

        public string MessageId { get; set; }

        public TLVCollection Parameters { get; set; }
    }
}
