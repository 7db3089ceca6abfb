using CommandLookup;
using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// SmppHeader stores Command ID, Command Status & Sequence number
    /// </summary>
    public class SmppHeader
    {
        /// <summary>
        /// Defines the Command ID.
        /// </summary>
        public CommandSet Command { get; private set; }
        /// <summary>
        /// Defines the Command Status.
        /// </summary>
        public CommandStatus Status { get; set; }
        /// <summary>
        /// Defines the Command Sequence.
        /// </summary>
        public uint Sequence { get; set; }

        /// <summary>
        /// Creates SmppHeader with specific Command ID, Command Status & Sequence
        /// </summary>
        /// <param name="command">Command ID</param>
        /// <param name="status">Command Status</param>
        /// <param name="sequence">Command Sequence</param>
        public SmppHeader(CommandSet command, CommandStatus status, uint sequence)
        {
            Command = command;
            Status = status;
            Sequence = sequence;
        }
        /// <summary>
        /// Creates __Response__ SmppHeader with specified Request SmppHeader
        /// </summary>
        /// <param name="requestHeader">Request SmppHeader</param>
        public SmppHeader(SmppHeader requestHeader)
        {
            // The reply's command ID comes from the request's command; Status is reset to
            // ESME_ROK, so a caller reporting an error must set Status after construction.
            Command = SmppRequest.GetResponseCommand(requestHeader.Command);
            Status = CommandStatus.ESME_ROK;
            // The reply must carry the request's sequence number so the peer can match it to the
            // request it sent.
            Sequence = requestHeader.Sequence;
        }

        /// <summary>
        /// Help function to debug smpp client
        /// </summary>
        /// <returns>Returns string of SmppHeader</returns>
        public override string ToString()
        {
            // Names come from CommandNameCache rather than the raw enum values, which keeps debug
            // output readable.
            return string.Format("Header [Command = {0},Status = {1},Sequence = {2}]", CommandNameCache.GetCommandSetName(Command), CommandNameCache.GetStatusName(Status), Sequence);
        }
    }
}
