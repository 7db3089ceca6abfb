using System;
using Solsanex.SMPP.Buffers;
using Serialization;

namespace Solsanex.SMPP.Parameters
{
    /// <summary>
    /// Параметр об’единения разделенных на сегменты сообщений. Данная ссылка изменяется для каждого разбитого сообщения, используя значения от 0 до 65535.
    /// </summary>
    public class SARReferenceNumberParamter : TLV
    {
        private readonly UInt16 referenceNumber;

        /// <summary>
        /// Номер, одинаковый для всех сегментов исходного сообщения.
        /// </summary>
        public UInt16 ReferenceNumber => this.referenceNumber;

        /// <summary>
        /// Создает новый объект параметра.
        /// </summary>
        /// <param name="referenceNumber">Номер исхдного сообщения, общий для всех сегментов</param>
        public SARReferenceNumberParamter(UInt16 referenceNumber) : base()
        {
            this.TagValue = OptionalTags.SARReferenceNumber;
            // The encoded bytes become the wire value, and the decoded number is kept separately
            // so the property needs no parsing.
            this.Value = PduWriter.GetBytesUInt16(referenceNumber);

            this.referenceNumber = referenceNumber;
        }

        internal SARReferenceNumberParamter(byte[] data) : base()
        {
            this.TagValue = OptionalTags.SARReferenceNumber;
            this.Value = data;

            // Only the first two bytes are read, so data must hold at least two. The received
            // array is kept as the value as given, never re-encoded.
            this.referenceNumber = BinaryBufferReader.ReadUInt16At(data, 0);
        }
    }
}
