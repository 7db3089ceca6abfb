using System;
using System.Net;
using System.Text;
using System.Runtime.CompilerServices;

namespace Serialization
{
    /// <summary>
    /// Оболочка байтового потока для чтения из него данных, записанных в формате SMPP.
    /// </summary>
    internal class BinaryBufferReader : IDisposable
    {
        /// <summary>
        /// Создает новый экземпляр оболочки.
        /// </summary>
        /// <param name="data">Массив данных, представляющий собой PDU.</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public BinaryBufferReader(byte[] data)
            : this (data, 0)
        {
            
        }

        /// <summary>
        /// Создает новый экземпляр оболочки.
        /// </summary>
        /// <param name="data">Массив данных, представляющий собой PDU.</param>
        /// <param name="offset">Начальная позиция чтения.</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public BinaryBufferReader(byte[] data, int offset)
            : this(data, offset, data.Length - offset)
        {
            
        }

        /// <summary>
        /// Создает новый экземпляр оболочки.
        /// </summary>
        /// <param name="data">Массив данных, представляющий собой PDU.</param>
        /// <param name="offset">Начальная позиция чтения.</param>
        /// <param name="count">Количество байт, доступных для чтения.</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public BinaryBufferReader(byte[] data, int offset, int count)
        {
            // The window from offset must fit inside the array, because offset + count also
            // becomes dataEnd.
            if (data.Length < offset + count)
                throw new System.ArgumentException((string) GetResourceString(6140), (string) GetResourceString(6226));

            // Записываем в переменные.
            position = offset;
            length = count;
            buffer = data;
            // The end is exclusive. For example, offset 10 with count 20 gives dataEnd 30 and an
            // initial Remaining of 20.
            dataEnd = offset + count;
        }

        /// <summary>
        /// Освобождает все выделенные под IoBuffer ресурсы.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Dispose()
        {

        }

        /// <summary>
        /// Возвращает текущую позицию в буфере.
        /// </summary>
        public int Position
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return position;
            }
        }

        /// <summary>
        /// This is the window size given to the constructor, not the array length. It does not
        /// shrink as data is read.
        /// </summary>
        public int Length
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return length;
            }
        }

        /// <summary>
        /// Возвращает количество байт, оставшихся до конца IoBuffer.
        /// </summary>
        public int Remaining
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                // This counts down from Length as the position moves and reaches 0 at dataEnd.
                return dataEnd - position;
            }
        }
        
        /// <summary>
        /// Возвращает байт из буфера и сдвигает его текущую позицию.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public byte ReadByte()
        {
            return buffer[position++];
        }
        
        /// <summary>
        /// Возвращает целое 4-байтное число из буфера и сдвигает его текущую позицию.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public int ReadInt32()
        {
            // Bytes are read left to right, so the first one is the most significant (big-endian).
            // For example, 00 00 01 02 gives 258.
            return ReadByte() << 24 | ReadByte() << 16 | ReadByte() << 8 | ReadByte();
        }
        
        /// <summary>
        /// Возвращает целое 4-байтное число без знака из буфера и сдвигает его текущую позицию.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public uint ReadUInt32()
        {
            // This reads through the static helper, so the position moves by 4 only after the
            // value is decoded, in the same big-endian order as ReadInt32.
            uint value = ReadUInt32At(buffer, position);
            position += 4;
            return value;
        }
        
        /// <summary>
        /// Возвращает целое 2-байтное число из буфера и сдвигает его текущую позицию.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public short ReadInt16()
        {
            // The cast keeps the low 16 bits as signed, so FF FE gives -2 rather than 65534.
            return (short) (ReadByte() << 8 | ReadByte());
        }
        
        /// <summary>
        /// Возвращает целое 2-байтное число без знака из буфера и сдвигает его текущую позицию.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public ushort ReadUInt16()
        {
            return (ushort) (ReadByte() << 8 | ReadByte());
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public byte[] ReadBytes(int fixedLength)
        {
            // A length of 0 returns an empty array. The position moves only after the copy has
            // succeeded, so a copy that throws leaves it unchanged.
            byte[] buff = new byte[fixedLength];

            CopyBytes(buffer, position, buff, 0, fixedLength);
            position += fixedLength;
            return buff;
        }
        
        /// <summary>
        /// Возвращает строку, завершаемую нулевым байтом, в кодировке по умолчанию
        /// и сдвигает текущую позицию буфера.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal string ReadString()
        {
            // The string is decoded with the shared encoding set up in the static constructor.
            return ReadEncodedString(defaultEncoding);
        }

        /// <summary>
        /// Возвращает строку, завершаемую нулевым байтом, в заданной кодировке
        /// и сдвигает текущую позицию буфера.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal string ReadEncodedString(Encoding encoding)
        {            
            // End starts at the current position, so if the search itself throws, the catch block
            // still moves past exactly one byte.
            int end = position;
            string text;
            
            try
            {
                // Поиск конца строки - нулевого байта.
                end = System.Array.IndexOf(buffer, (byte) 0, position, dataEnd - position);

                // Если конец строки не найден или строка пустая, то считать строку пустой.
                if (end <= Position)
                {
                    position ++;
                    return String.Empty; 
                }

                text = (string) GetDecodedString(encoding, buffer, position, end - position);

                // Сдвинуть начало буфера в конец текущей строки.
                position = end + 1;

                return text;
            }
            catch (Exception )
            {
                // If decoding fails, the string and its terminator are skipped. If the search
                // failed, only one byte is skipped. Either way the caller gets an empty string.
                position = end + 1;
                return String.Empty;
            }
        }

        /// <summary>
        /// Декодирует строку, завершаемую нулевым байтом, с начала буфера в кодировке по умолчанию.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static string DecodeNullTerminatedString(object buff)
        {
            // The start offset is always 0, and the advanced offset is discarded.
            int length = 0;
            return DecodeStringSpan(defaultEncoding, buff, ref length);
        }

        /// <summary>
        /// Декодирует строку, завершаемую нулевым байтом, с начала буфера в заданной кодировке.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static string DecodeStringWithEncoding(object buff, object encoding)
        {
            int length = 0;
            return DecodeStringSpan(encoding, buff, ref length);
        }

        /// <summary>
        /// Декодирует строку, завершаемую нулевым байтом, с заданной позиции в кодировке по умолчанию.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static string DecodeStringFrom(object buff, ref int offset)
        {
            return DecodeStringSpan(defaultEncoding, buff, ref offset);
        }

        /// <summary>
        /// Декодирует строку, завершаемую нулевым байтом, с заданной позиции
        /// и сдвигает позицию за конец строки.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static string DecodeStringSpan(object encoding, object buff, ref int offset)
        {
            // The loop stops only at a zero byte or at the end of the array. It ignores any
            // dataEnd and reads the whole array.
            int end = offset;
            string text;
            
            try
            {
                // Поиск конца строки - нулевого байта.
                while (((byte[])buff)[end] != 0)
                    end ++;

                // Если строка пустая, то пропустить нулевой байт.
                if (end > offset)
                {
                    // The terminator is not part of the decoded range. For example, offset 2 with
                    // a zero at 5 decodes 3 bytes and leaves offset at 6.
                    text = (string) GetDecodedString(encoding, buff, offset, end - offset);

                    // Сдвинуть начало буфера в конец текущей строки.
                    offset = end + 1;

                    return text;
                }

                offset = offset + 1;
                return String.Empty;
            }
            catch (Exception )
            {
                // With no zero byte, indexing past the end throws here and end equals the array
                // length. A 5-byte array therefore returns an empty string with offset 6.
                offset = end + 1;
                return String.Empty;
            }
        }

        /// <summary>
        /// Декодирование 4-х байтного целого из буфера вне класса.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static int ReadInt32At(object buff, int offset)
        {
            return (((byte[])buff)[offset] << 24) | (((byte[])buff)[offset + 1] << 16) 
                | (((byte[])buff)[offset + 2] << 8) | ((byte[])buff)[offset + 3];
        }

        /// <summary>
        /// Декодирование 4-х байтного целого без знака из буфера вне класса.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static uint ReadUInt32At(object buff, int offset)
        {
            // The bits are reinterpreted, not range-checked, so FF FF FF FF gives 4294967295
            // instead of -1.
            return (uint) ReadInt32At(buff, offset);
        }

        /// <summary>
        /// Декодирование 2-х байтного целого из буфера вне класса.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static ushort ReadUInt16At(object buff, int offset)
        {
            // Big-endian, so 01 02 gives 258.
            return (ushort) ((((byte[])buff)[offset] << 8) | ((byte[])buff)[offset + 1]);
        }

        /// <summary>
        /// Декодирование 1-го байта из буфера вне класса.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static byte ReadByteAt(object buff, int offset)
        {
            return ((byte[])buff)[offset];
        }

        /// <summary>
        /// Сравнивает массив с содержимым буфера, начиная с текущей позиции.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal bool MatchesBufferAtPosition(byte[] buff)
        {
            for (int i = 0; i < buff.Length; i++)
            {
                // This compares relative to Position without moving it. It returns false at the
                // first mismatch, and an empty array always matches.
                if (buff[i] != buffer[Position + i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Возвращает старший полубайт заранее декодируемого байта.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static byte GetHighNibble(byte value)
        {
            // For example, 0xA7 gives 0x0A here and 0x07 from GetLowNibble.
            return (byte) (value >> 4);
        }

        /// <summary>
        /// Возвращает младший полубайт заранее декодируемого байта.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static byte GetLowNibble(byte value)
        {
            return (byte) (value & 0x0f);
        }

        /// <summary>
        /// Возвращает IP-адрес из буфера.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public IPAddress ReadIPv4Address()
        {
            // The 4 bytes are passed in the order stored in the buffer.
            return new IPAddress(ReadBytes(4));
        }

        /// <summary>
        /// Возвращает IP-адрес из буфера.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public IPAddress ReadIPv6Address()
        {
            return new IPAddress(ReadBytes(16));
        }

        /// <summary>
        /// Возвращает строку, завершаемую \r\n из буфера и сдвигает его на длину строки.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string ReadLine()
        {
            // CR and LF are searched for separately within the window. The first CR must sit
            // directly before the first LF, so a lone LF earlier in the data makes the result
            // null.
            int posCR = System.Array.IndexOf(buffer, (byte) 0x0d, position, dataEnd - position);
            int posLF = System.Array.IndexOf(buffer, (byte) 0x0a, position, dataEnd - position);

            // Строка должна завершаться парой \r\n.
            if (posCR < 0 || posLF < 0 || posLF - 1 != posCR)
                return null;

            // On null the position is left unchanged. For "AB\r\n" at position 0, CR is at 2 and
            // LF at 3, so the result is "AB" and the position becomes 4.
            int lineStart = position;
            position = posLF + 1;
            // CR and LF are excluded from the text, and the bytes are decoded as ASCII.
            return (string) GetDecodedString(System.Text.Encoding.ASCII, buffer, lineStart, posCR - lineStart);
        }

        /// <summary>
        /// Сдвигает текущую позицию буфера на заданное число байт.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Skip(int count)
        {
            // A negative count moves the position back.
            position = position + count;
        }

        /// <summary>
        /// Сравнивает первый элемент массива с единицей.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static bool ParseBoolean(object buff)
        {
            // An empty array gives false. Only a first byte of exactly 1 is true, so 2 is false.
            if (((Array) buff).Length != 0)
                return ((byte[]) buff)[0] == 1;

            return false;
        }

        private static readonly System.Text.Encoding defaultEncoding;
        // Текущая позиция в буфере.
        private int position;
        private readonly int length;
        // Image pdu.
        private readonly byte[] buffer;
        // Указатель на конец актуальных данных в буфере при чтении. 
        private readonly int dataEnd;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static BinaryBufferReader()
        {
            // The encoding is created once in the static constructor and shared by ReadString and
            // the static decoders.
            defaultEncoding = (Encoding) GetEncodingByCodePage(0);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetResourceString(int id)
        {
            return Localization.StringTable.ejz(id);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static void CopyBytes(object source, int sourceIndex, object destination, int destinationIndex, int length)
        {
            Array.Copy((Array) source, sourceIndex, (Array) destination, destinationIndex, length);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetDecodedString(object encodingData, object buff, int offset, int length) 
        { return ((Encoding) encodingData).GetString((byte[]) buff, offset, length); }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetEncodingByCodePage(int value) 
        {
            return Encoding.GetEncoding(value);
        }
    }
}
