using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// unbind: ends the session.
    /// </summary>
    public class UnBind : SmppRequest<UnBindResp>
    {
        public UnBind(SmppHeader header) : base(header)
        {
        }

        /// <summary>
        /// Status ESME_ROK and 0 as the header's last argument.
        /// </summary>
        public UnBind() : this(new SmppHeader(CommandSet.Unbind, CommandStatus.ESME_ROK, 0))
        {
        }
    }
}
