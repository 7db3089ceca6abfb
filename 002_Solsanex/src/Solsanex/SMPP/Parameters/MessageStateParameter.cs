/*
 * Carries a single message state as a one-byte option value; the public constructor builds that
 * byte and passes it to the parsing constructor.
 */
using System.Diagnostics.CodeAnalysis;
using Solsanex.SMPP.Common;
using Serialization;

namespace Solsanex.SMPP.Parameters
{
    /// <summary>
    /// The message_state option of receipts.
    /// </summary>
    public class MessageStateParameter : TLV
    {
        public MessageState State { get; }

        public MessageStateParameter(MessageState state) : this(new[] { (byte)state })
        {
        }

        internal MessageStateParameter(byte[] data)
        {
            TagValue = OptionalTags.MessageState;
            Value = data;
            // Only the first byte is read; any further bytes stay in Value.
            State = (MessageState) BinaryBufferReader.ReadByteAt(data, 0);
        }
    }
}
