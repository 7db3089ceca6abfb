using System;
using Solsanex.SMPP.Buffers;
using Serialization;

namespace Solsanex.SMPP.Parameters
{
    /// <summary>
    /// Порядковый номер сегмента разобранного сообщения
    /// </summary>
    public class SARSequenceNumberParameter : TLV
    {
        private readonly Byte sequenceNumber;

        /// <summary>
        /// Номер сегмента исходного залинкованного сообщения.
        /// </summary>
        public Byte SequenceNumber => this.sequenceNumber;

        /// <summary>
        /// Создает объект параметра
        /// </summary>
        /// <param name="sequenceNumber">Номер сегмента исходного разбитого сообщения</param>
        public SARSequenceNumberParameter(Byte sequenceNumber) : base()
        {
            this.TagValue = OptionalTags.SARSequenceNumber;
            // A single byte, so segment numbers are limited to 0–255.
            this.Value = PduWriter.GetBytesByte(sequenceNumber);

            this.sequenceNumber = sequenceNumber;
        }

        internal SARSequenceNumberParameter(byte[] data) : base()
        {
            this.TagValue = OptionalTags.SARSequenceNumber;
            // The received array becomes the value unchanged, including any bytes after the first.
            this.Value = data;

            // Only the byte at offset 0 is read, so data must not be empty.
            this.sequenceNumber = BinaryBufferReader.ReadByteAt(data, 0);
        }
    }
}
