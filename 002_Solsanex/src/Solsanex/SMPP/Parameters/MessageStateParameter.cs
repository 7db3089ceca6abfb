using System.Diagnostics.CodeAnalysis;
using Solsanex.SMPP.Common;
using Serialization;

namespace Solsanex.SMPP.Parameters
{
    /// <summary>
    /// Built only when parsing received data.
    /// </summary>
    public class MessageStateParameter : TLV
    {
        public MessageState State { get; }

        internal MessageStateParameter(byte[] data)
        {
            TagValue = OptionalTags.MessageState;
            Value = data;
            // Only the first byte is read; extra bytes are kept in Value but ignored.
            State = (MessageState) BinaryBufferReader.ReadByteAt(data, 0);
        }
    }
}
