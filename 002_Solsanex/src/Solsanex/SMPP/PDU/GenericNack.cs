/*
 * Generic negative acknowledgement, built from a parsed header or from a new header with ESME_ROK
 * status and 0.
 */
namespace Solsanex.SMPP.PDU
{
    using Solsanex.SMPP.Common;
    public class GenericNack : SmppResponse
    {
        public GenericNack(SmppHeader header) : base(header)
        {
        }

        public GenericNack() : this(new SmppHeader(CommandSet.GenericNack, CommandStatus.ESME_ROK, 0))
        {
        }
    }
}
