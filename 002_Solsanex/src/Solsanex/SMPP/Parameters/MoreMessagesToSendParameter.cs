/*
 * Boolean option built either by encoding a flag or by decoding received bytes.
 */
using System.Diagnostics.CodeAnalysis;
using Solsanex.SMPP.Buffers;
using Serialization;

namespace Solsanex.SMPP.Parameters
{
    public class MoreMessagesToSendParameter : TLV
    {
        public bool MoreMessages { get; }

        public MoreMessagesToSendParameter(bool moreMessages)
        {
            MoreMessages = moreMessages;
            TagValue = OptionalTags.MoreMessagesToSend;
            Value = PduWriter.GetBytesBoolean(moreMessages);
        }

        /// <summary>
        /// Parsing path: the raw bytes become Value as received, so the option re-encodes exactly
        /// what arrived rather than a normalised boolean.
        /// </summary>
        internal MoreMessagesToSendParameter(byte[] data)
        {
            MoreMessages = BinaryBufferReader.ParseBoolean(data);
            TagValue = OptionalTags.MoreMessagesToSend;
            Value = data;
        }
    }
}
