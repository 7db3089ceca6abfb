using System;
using Solsanex.SMPP.Buffers;
using Serialization;

namespace Solsanex.SMPP.Parameters
{
    /// <summary>
    /// Параметр, указывающий, на какое количество сегментов было разбито исходное сообщение
    /// </summary>
    public class SARTotalSegmentsParameter : TLV
    {
        private readonly Byte totalSegments;

        /// <summary>
        /// Количество сегментов, на которые исходное сообщение было разбито
        /// </summary>
        public Byte TotalSegments => this.totalSegments;

        /// <summary>
        /// Создает объект параметра, содержащий общее количество сегментов разобранного сообщения
        /// </summary>
        /// <param name="totalSegments">Общее количество сегментов</param>
        public SARTotalSegmentsParameter(Byte totalSegments) : base()
        {
            this.TagValue = OptionalTags.SARTotalSegments;
            // One byte on the wire, so at most 255 segments can be announced.
            this.Value = PduWriter.GetBytesByte(totalSegments);

            this.totalSegments = totalSegments;
        }

        internal SARTotalSegmentsParameter(byte[] data) : base()
        {
            this.TagValue = OptionalTags.SARTotalSegments;
            // The received array is stored as the value without being re-encoded.
            this.Value = data;

            // Only offset 0 is read, so data needs at least one byte.
            this.totalSegments = BinaryBufferReader.ReadByteAt(data, 0);
        }
    }
}
