using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// enquire_link: the keep-alive request.
    /// </summary>
    public class EnquireLink : SmppRequest<EnquireLinkResp>
    {
        public EnquireLink(SmppHeader header) : base(header)
        {
        }

        /// <summary>
        /// Status ESME_ROK and 0 as the header's last argument.
        /// </summary>
        public EnquireLink() : this(new SmppHeader(CommandSet.EnquireLink, CommandStatus.ESME_ROK, 0))
        {
        }
    }
}
