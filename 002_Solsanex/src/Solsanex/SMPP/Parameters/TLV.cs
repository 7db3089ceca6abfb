using System;

namespace Solsanex.SMPP.Parameters
{
    /// <summary>
    /// Представляет опциональный параметр PDU.
    /// </summary>
    public class TLV
    {
        private UInt16 tag;
        private Byte[] bytes;

        /// <summary>
        /// Код (ID) параметра
        /// </summary>
        public UInt16 Tag { get => this.tag; set { this.tag = value; } }

        /// <summary>
        /// Длина данных параметра
        /// </summary>
        public UInt16 Length
        {
            get
            {
                // A parameter with no value reports length 0 instead of failing.
                if (this.Value == null)
                {
                    return 0;
                }
                // The cast keeps only the low 16 bits. An array of 65536 bytes would report 0, so
                // values must stay within 65535 bytes.
                return (UInt16)this.Value.Length;
            }
        }

        /// <summary>
        /// Данные параметра
        /// </summary>
        public Byte[] Value { get => this.bytes; set { this.bytes = value; } }

        /// <summary>
        /// Создает пустой объект TLV
        /// </summary>
        public TLV() : base()
        {
        }

        /// <summary>
        /// Создает объект TLV с заданным кодом и значением
        /// </summary>
        /// <param name="tag">Тег параметра</param>
        /// <param name="val">Значение параметра</param>
        public TLV(UInt16 tag, Byte[] val) : base()
        {
            this.Tag = tag;
            this.Value = val;
        }

        /// <summary>
        /// Создает объект TLV указанным кодом и значением
        /// </summary>
        /// <param name="tag">Код параметра</param>
        /// <param name="val">Данные параметра в бинарном виде</param>
        public TLV(OptionalTags tag, Byte[] val) : base()
        {
            // The enum is boxed and converted to its numeric code, so the stored tag is what is
            // written, and TagValue reads it back.
            this.Tag = Convert.ToUInt16(tag);
            this.Value = val;
        }

        /// <summary>
        /// Код параметра
        /// </summary>
        public OptionalTags TagValue { get { return (OptionalTags)this.Tag; } set { this.Tag = Convert.ToUInt16(value); } }

        /// <summary>
        /// Возвращает хеш-код объекта
        /// </summary>
        public override int GetHashCode()
        {
            // The hash depends only on the tag. Parameters with the same tag share a hash even
            // when their data differs.
            return this.Tag.GetHashCode();
        }

        /// <summary>
        /// Копирует текущий объект
        /// </summary>
        public TLV Clone()
        {
            // The copy is a plain TLV, so the derived type and its parsed fields are lost. The
            // Value array reference is passed as is, so both objects share the same bytes.
            return new TLV(this.Tag, this.Value);
        }
    }
}
