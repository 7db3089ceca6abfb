using System.Diagnostics.CodeAnalysis;
using Solsanex.SMPP.Buffers;
using Serialization;

namespace Solsanex.SMPP.Parameters
{
    /// <summary>
    /// Delivery-pending-flag option holding a single boolean value.
    /// </summary>
    public class DPFParameter : TLV
    {
        public bool Requested { get; }

        public DPFParameter(bool requested)
        {
            Requested = requested;
            TagValue = OptionalTags.SetDpf;
            Value = PduWriter.GetBytesBoolean(requested);
        }

        /// <summary>
        /// Parsing path; keeps the received bytes and sets the tag, like the public constructor.
        /// </summary>
        internal DPFParameter(byte[] value)
        {
            TagValue = OptionalTags.SetDpf;
            Value = value;
            Requested = BinaryBufferReader.ParseBoolean(value);
        }
    }
}
