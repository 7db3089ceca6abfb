/*
 * Generic response base that keeps a typed link to its request.
 */
using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.PDU
{
    public abstract class SmppResponse<TRequest> : SmppResponse
    {
        public TRequest Request { get; set; }

        protected SmppResponse(SmppHeader header) : base(header) { }
    }
}
