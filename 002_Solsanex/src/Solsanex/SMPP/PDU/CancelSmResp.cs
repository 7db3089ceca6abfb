using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    ///   Response to the operation used to cancel one or more previously submitted short messages
    ///   that are still pending delivery.
    /// </summary>
    public class CancelSmResp : SmppResponse<CancelSm>
    {
        /// <summary>
        /// Built from an already received header; the base class holds it, and this type adds no
        /// body fields.
        /// </summary>
        public CancelSmResp(SmppHeader header) : base(header) { }

        public CancelSmResp(CancelSm request) : this(new SmppHeader(request.Header))
        {
            Request = request;
        }
    }
}
