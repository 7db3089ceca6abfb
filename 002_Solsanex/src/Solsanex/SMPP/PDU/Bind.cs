using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// bind_transmitter, bind_receiver or bind_transceiver; the command in the header tells which.
    /// </summary>
    public class Bind : SmppRequest<BindResp>
    {
        public Bind(SmppHeader header) : base(header)
        {
        }

        /// <summary>
        /// Creates a bind of the mode given (a transceiver bind for any other mode).
        /// </summary>
        public Bind(ConnectionMode mode) : this(new SmppHeader(GetCommand(mode), CommandStatus.ESME_ROK, 0))
        {
            InterfaceVersion = 0x34;
        }

        public string SystemId { get; set; }

        public string Password { get; set; }

        public string SystemType { get; set; }

        /// <summary>
        /// 0x34 for SMPP 3.4.
        /// </summary>
        public byte InterfaceVersion { get; set; }

        /// <summary>
        /// address_range: the addresses served by the ESME.
        /// </summary>
        public SmeAddress EsmeAddress { get; set; }

        internal static CommandSet GetCommand(ConnectionMode mode)
        {
            switch (mode)
            {
                case ConnectionMode.Transmitter: return CommandSet.BindTransmitter;
                case ConnectionMode.Receiver: return CommandSet.BindReceiver;
                default: return CommandSet.BindTransceiver;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}, SystemId: {1}", base.ToString(), SystemId);
        }
    }
}
