using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// outbind: the SMSC asks the ESME to bind; it has no response.
    /// </summary>
    public class OutBind : SmppRequest
    {
        public OutBind(SmppHeader header) : base(header)
        {
        }

        public OutBind() : this(new SmppHeader(CommandSet.Outbind, CommandStatus.ESME_ROK, 0))
        {
        }

        public string SystemId { get; set; }

        public string Password { get; set; }
    }
}
