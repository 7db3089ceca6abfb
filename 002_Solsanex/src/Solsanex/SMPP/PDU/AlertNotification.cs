using Solsanex.SMPP.Common;
using SourceAddressContracts;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// alert_notification: the SMSC tells that a mobile station became available; it has no response.
    /// </summary>
    public class AlertNotification : SmppRequest, ISourceAddressHolder
    {
        public AlertNotification(SmppHeader header) : base(header)
        {
        }

        public AlertNotification() : this(new SmppHeader(CommandSet.AlertNotification, CommandStatus.ESME_ROK, 0))
        {
        }

        public SmeAddress SourceAddress { get; set; }

        public SmeAddress EsmeAddress { get; set; }
    }
}
