/*
 * Response PDU to an UnBind, built either from a received header or from the request it answers.
 */
using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.PDU
{
    public class UnBindResp : SmppResponse<UnBind>
    {
        public UnBindResp(SmppHeader header):
            base(header)
        {

        }

        public UnBindResp(UnBind request) : this(new SmppHeader(request.Header))
        {
            Request = request;
        }
    }
}
