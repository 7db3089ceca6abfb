/*
 * Holds a message id as an ASCII option value; the public constructor encodes the string, and the
 * internal one decodes received bytes while keeping them as Value.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Solsanex.SMPP.Buffers;
using Serialization;

namespace Solsanex.SMPP.Parameters
{
    public class ReceiptedMessageIdParameter : TLV
    {
        public string MessageId { get; }

        public ReceiptedMessageIdParameter(string messageId)
        {
            MessageId = messageId;
            TagValue = OptionalTags.ReceiptedMessageId;
            Value = PduWriter.EncodeCString(messageId, Encoding.ASCII);
        }

        internal ReceiptedMessageIdParameter(byte[] data)
        {
            TagValue = OptionalTags.ReceiptedMessageId;
            Value = data;
            // Decoding uses the same ASCII encoding as the public constructor.
            MessageId = BinaryBufferReader.DecodeStringWithEncoding(data, Encoding.ASCII);
        }
    }
}
