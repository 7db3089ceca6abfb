/*
 * Carries a message text with the request PDUs it came from. GetFirst scans the parts in order and
 * returns the first one of the requested type, or null when none match.
 */
using Solsanex.SMPP.PDU;

// ReSharper disable once CheckNamespace
namespace Solsanex.SMPP.Common
{
    public class MessageEventHandlerArgs
    {
        public string Text { get; private set; }

        public SmppRequest[] Parts { get; private set; }

        public MessageEventHandlerArgs(string text, SmppRequest[] parts)
        {
            Text = text;
            Parts = parts;
        }

        public TPDU GetFirst<TPDU>()
            where TPDU : SmppRequest, IConcatenation
        {
            foreach (var part in Parts)
            {
                if (part is TPDU) return (TPDU)part;
            }
            return default(TPDU);
        }
    }
}
