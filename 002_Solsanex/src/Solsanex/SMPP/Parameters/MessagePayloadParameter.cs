/*
 * Wraps caller-supplied bytes unchanged as the message payload option, with no decoding or length
 * check.
 */
using System.Diagnostics.CodeAnalysis;

namespace Solsanex.SMPP.Parameters
{
    public class MessagePayloadParameter : TLV
    {
        public MessagePayloadParameter(byte[] data)
        {
            Value = data;
            TagValue = OptionalTags.MessagePayload;
        }
    }
}
