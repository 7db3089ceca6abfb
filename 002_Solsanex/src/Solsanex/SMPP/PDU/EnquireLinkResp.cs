/*
 * Enquire-link response, built from a parsed header or from a request whose header it copies and
 * keeps.
 */
namespace Solsanex.SMPP.PDU
{
    using Solsanex.SMPP.Common;
    public class EnquireLinkResp : SmppResponse<EnquireLink>
    {
        public EnquireLinkResp(SmppHeader header) : base(header)
        {
        }

        public EnquireLinkResp(EnquireLink request) : this(new SmppHeader(request.Header))
        {
            Request = request;
        }
    }
}
