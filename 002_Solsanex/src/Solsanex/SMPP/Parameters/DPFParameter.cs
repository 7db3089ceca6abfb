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
        /// Parsing path: the tag is not set here, unlike the public constructor, so TagValue stays
        /// at its default.
        /// </summary>
        internal DPFParameter(byte[] value)
        {
            Value = value;
            Requested = BinaryBufferReader.ParseBoolean(value);
        }
    }
}
