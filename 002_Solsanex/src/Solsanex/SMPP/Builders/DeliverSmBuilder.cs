/*
 * Builds deliver_sm PDUs. The base builder calls CreateMessage once per part, and this override
 * copies the service type, the source and destination addresses with their TON and NPI, and the
 * data coding into a fresh DeliverSm.
 */
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Exceptions;
using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP.Builders
{
    internal class DeliverSmBuilder : Builder<IDeliverSmBuilder, DeliverSm>, IDeliverSmBuilder
    {
        protected override DeliverSm CreateMessage()
        {
            var pdu = new DeliverSm();

            pdu.ServiceType = _serviceType;

            pdu.SourceAddrTon = (byte)_sourceAddrTON;
            pdu.SourceAddrNpi = (byte)_sourceAddrNPI;
            pdu.SourceAddr = _sourceAddr;

            pdu.DestAddrTon = (byte)_destAddrTON;
            pdu.DestAddrNpi = (byte)_destAddrNPI;
            pdu.DestAddr = _destAddr;

            pdu.DataCoding = _dataCoding;

            return pdu;
        }
    }
}
