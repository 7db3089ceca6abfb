using System;
using System.Text;
using Solsanex.SMPP.Buffers;
using Serialization;

namespace Solsanex.SMPP.Parameters
{
    /// <summary>
    /// Представляет параметр, содержащий строковое значение в определенной кодировке
    /// </summary>
    public abstract class StringParameter : TLV
    {
        private readonly String text;

        /// <summary>
        /// Значение параметра
        /// </summary>
        protected String Text => this.text;

        /// <summary>
        /// Создает параметр на основании строкового значения
        /// </summary>
        /// <param name="tag">Тег параметра</param>
        /// <param name="text">Текстовое значение параметра</param>
        /// <param name="encoding">Кодировка, которая будет примена при создании значения параметра</param>
        protected StringParameter(UInt16 tag, String text, Encoding encoding) : base()
        {
            this.Tag = tag;
            // The value is the text encoded as a C string in the given encoding. The original
            // string is kept so Text does not depend on decoding.
            this.Value = PduWriter.EncodeCString(text, encoding);

            this.text = text;
        }

        protected StringParameter(UInt16 tag, Byte[] data) : base()
        {
            this.Tag = tag;
            this.Value = data;

            // Received values are always decoded as ASCII, whatever encoding the sender used, so
            // Text may differ from what was written for non-ASCII data.
            this.text = BinaryBufferReader.DecodeStringWithEncoding(data, Encoding.ASCII);
        }
    }
}
