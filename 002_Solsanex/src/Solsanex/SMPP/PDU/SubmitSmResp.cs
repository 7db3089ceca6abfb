using Solsanex.SMPP.Common;
using Solsanex.SMPP.Parameters;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// Response to a submit_sm: the message id the SMSC gave.
    /// </summary>
    public class SubmitSmResp : SmppResponse<SubmitSm>
    {
        public SubmitSmResp(SmppHeader header) : base(header)
        {
            // Parameters starts empty, never null.
            Parameters = new TLVCollection();
        }

        public SubmitSmResp(SubmitSm request) : this(new SmppHeader(request.Header))
        {
            Request = request;
        }

        public string MessageId { get; set; }

        public TLVCollection Parameters { get; set; }

        public override string ToString()
        {
            // The header text is followed by the message id, which may be null.
            return string.Format("{0}, MessageId: {1}", Header, MessageId);
        }
    }
}
