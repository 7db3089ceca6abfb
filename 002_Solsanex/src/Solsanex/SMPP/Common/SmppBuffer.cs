using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Solsanex.SMPP.Exceptions;
using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Represents a class used to handle stream data
    /// </summary>
    internal class SmppBuffer
    {
        /// <summary>
        /// Array of bytes
        /// </summary>
        private byte[] _buf;

        /// <summary>
        /// Creates a new instance of SmppBuffer and set an initial lenght
        /// </summary>
        public SmppBuffer()
        {
            // Length reads _buf, which is still null here, so this always creates an empty array.
            _buf = new byte[Length];
        }

        /// <summary>
        /// Creates a new instance of SmppBuffer with a static array of bytes
        /// </summary>
        /// <param name="buf">Array of bytes</param>
        public SmppBuffer(byte[] buf)
        {
            _buf = buf;
        }

        /// <summary>
        /// Creates a new instance of SmppBuffer passing a stream
        /// </summary>
        /// <param name="stream">Stream object</param>
        public SmppBuffer(Stream stream)
        {
            // Sized from stream.Length, so the stream must be seekable; a single Read may return
            // fewer bytes than that, leaving the tail zero.
            _buf = new byte[stream.Length];
            stream.Read(_buf, 0, _buf.Length);
        }

        /// <summary>
        /// Creates a new instance of SmppBuffer passing a static array of bytes and lenght
        /// </summary>
        /// <param name="buf">Array of bytes</param>
        /// <param name="lenght">The lenght of the array</param>
        public SmppBuffer(byte[] buf, int lenght)
        {
            // Copies only the first lenght bytes; throws if the source is shorter than lenght.
            _buf = new byte[lenght];
            Array.Copy(buf, _buf, lenght);

        }

        /// <summary>
        /// Creates a new instance of SmppBuffer with a static array of bytes and a lenght
        /// </summary>
        /// <param name="length">The lenght of the array</param>
        public SmppBuffer(int length)
        {
            _buf = new byte[length];
        }

        /// <summary>
        /// Gets or sets the buffer
        /// </summary>
        internal byte[] Buffer
        {
            get { return _buf; }
            set { _buf = value; }
        }

        /// <summary>
        /// Gets the actial lenght of the buffer
        /// </summary>
        internal int Length
        {
            get
            {
                if (_buf == null)
                    return 0;
                return _buf.Length;
            }
        }

        /// <summary>
        /// Converts a 4-byte unsigned integer to a smppBuffer
        /// </summary>
        /// <param name="l">The value to convert</param>
        /// <returns>A SmppBuffer</returns>
        internal static SmppBuffer FromUInt(uint l)
        {
            byte[] intBytes = BitConverter.GetBytes(l);
            // Network byte order is big-endian: reversing the four bytes turns 0x01020304 into 01
            // 02 03 04 on the wire.
            if (BitConverter.IsLittleEndian)
            {
                byte tmpByte = intBytes[0];
                //Swap byte 1 and byte 4
                intBytes[0] = intBytes[3];
                intBytes[3] = tmpByte;
                tmpByte = intBytes[1];
                //Swap byte 2 and byte 3
                intBytes[1] = intBytes[2];
                intBytes[2] = tmpByte;
            }

            SmppBuffer buf = new SmppBuffer(intBytes);
            return buf;
        }

        /// <summary>
        /// Converts a 4-byte int to a smppBuffer
        /// </summary>
        /// <param name="v">The value to convert</param>
        /// <returns>A SmppBuffer</returns>
        internal static SmppBuffer FromInt32(int v)
        {
            byte[] intBytes = BitConverter.GetBytes(v);
            if (BitConverter.IsLittleEndian)
            {
                //Revert the order of the bytes considering the network byte order
                byte tmpByte = intBytes[0];
                //Swap byte 1 and byte 4
                intBytes[0] = intBytes[3];
                intBytes[3] = tmpByte;
                tmpByte = intBytes[1];
                //Swap byte 2 and byte 3
                intBytes[1] = intBytes[2];
                intBytes[2] = tmpByte;
            }

            SmppBuffer buf = new SmppBuffer(intBytes);
            return buf;
        }

        /// <summary>
        /// Converts SmppBuffer to a 32-bit unsigned integer starting from offset
        /// </summary>
        /// <param name="offset">Current offset</param>
        /// <returns>A uint</returns>
        internal uint ToInt32(ref int offset)
        {
            // Reads four big-endian bytes at offset and advances offset by 4; throws if fewer than
            // four bytes remain.
            byte[] intBytes = new byte[4];

            if (BitConverter.IsLittleEndian)
            {
                intBytes[0] = _buf[3 + offset];
                intBytes[1] = _buf[2 + offset];
                intBytes[2] = _buf[1 + offset];
                intBytes[3] = _buf[0 + offset];
            }
            else
            {
                intBytes[0] = _buf[0 + offset];
                intBytes[1] = _buf[1 + offset];
                intBytes[2] = _buf[2 + offset];
                intBytes[3] = _buf[3 + offset];
            }

            offset += 4;
            return BitConverter.ToUInt32(intBytes, 0);
        }

        /// <summary>
        /// Converts SmppBuffer to a 32-bit signed integer starting from offset
        /// </summary>
        /// <param name="offset">Current offset</param>
        /// <returns>A int</returns>
        internal int SmppBufferToInt32(ref int offset)
        {
            byte[] intBytes = new byte[4];

            if (BitConverter.IsLittleEndian)
            {
                intBytes[0] = _buf[3 + offset];
                intBytes[1] = _buf[2 + offset];
                intBytes[2] = _buf[1 + offset];
                intBytes[3] = _buf[0 + offset];
            }
            else
            {
                intBytes[0] = _buf[0 + offset];
                intBytes[1] = _buf[1 + offset];
                intBytes[2] = _buf[2 + offset];
                intBytes[3] = _buf[3 + offset];
            }

            offset += 4;
            return BitConverter.ToInt32(intBytes, 0);
        }

        /// <summary>
        /// Converts a 2-bytes unsigned short to a smppBuffer
        /// </summary>
        /// <param name="sh">The value to convert</param>
        /// <returns>A SmppBuffer</returns>
        internal static SmppBuffer FromUShort(ushort sh)
        {
            byte[] shortBytes = System.BitConverter.GetBytes(sh);

            if (BitConverter.IsLittleEndian)
            {
                byte tmpByte = shortBytes[0];
                //Swap byte 1 and byte2 
                shortBytes[0] = shortBytes[1];
                shortBytes[1] = tmpByte;
            }
            return new SmppBuffer(shortBytes);
        }

        /// <summary>
        /// Converts an unsigned short value to an array of bytes in network byte order starting at the specified index of the array.
        /// </summary>
        /// <param name="val">The value to convert.</param>
        /// <param name="buffer">The array of bytes to convert to.</param>
        /// <param name="index">The starting index in buffer to convert value to.</param>
        internal static void ShortToBuffer(ushort val, byte[] buffer, int index)
        {
            byte[] buf = System.BitConverter.GetBytes(val);

            if (BitConverter.IsLittleEndian)
            {
                for (int i = 0; i < buf.Length; i++)
                {
                    // Writes the high byte first: 0x1234 becomes 12 34 at buffer[index] and
                    // buffer[index+1].
                    buffer[index + i] = buf[(buf.Length - i) - 1];
                }
            }
            else
            {
                for (int i = 0; i < buf.Length; i++)
                {
                    buffer[index + i] = buf[i];
                }
            }
        }

        /// <summary>
        /// Converts SmppBuffer to a 16-bit unsigned integer starting from offset
        /// </summary>
        /// <param name="offset">Current offset</param>
        /// <returns>An ushort</returns>
        internal ushort ToUShort(ref int offset)
        {
            byte[] shortBytes = new byte[2];
            if (BitConverter.IsLittleEndian)
            {
                // Reversed so the big-endian wire bytes 12 34 decode as 0x1234 on a little-endian
                // host.
                shortBytes[1] = _buf[0 + offset];
                shortBytes[0] = _buf[1 + offset];
            }
            else
            {
                shortBytes[0] = _buf[0 + offset];
                shortBytes[1] = _buf[1 + offset];
            }

            offset += 2;
            return BitConverter.ToUInt16(shortBytes, 0);
        }

        /// <summary>
        /// Converts SmppBuffer to a 16-bit unsigned integer starting from startIndex
        /// </summary>
        /// <param name="buf">Array of bytes</param>
        /// <param name="startIndex">StartIndex</param>
        /// <returns>An ushort</returns>
        internal static ushort BytesToShort(byte[] buf, int startIndex)
        {
            byte[] shortBytes = new byte[2];
            if (BitConverter.IsLittleEndian)
            {
                shortBytes[1] = buf[0 + startIndex];
                shortBytes[0] = buf[1 + startIndex];
            }
            else
            {
                shortBytes[0] = buf[0 + startIndex];
                shortBytes[1] = buf[1 + startIndex];
            }

            return BitConverter.ToUInt16(shortBytes, 0);
        }

        /// <summary>
        /// Converts a byte to a smppBuffer
        /// </summary>
        /// <param name="byt">The value to convert</param>
        /// <returns>A SmppBuffer</returns>
        internal static SmppBuffer FromByte(byte byt)
        {
            byte[] b = new byte[1] { byt };

            return new SmppBuffer(b);
        }

        /// <summary>
        /// Converts an array of bytes to a smppBuffer
        /// </summary>
        /// <param name="bytes">Array of bytes to convert</param>
        /// <returns>A SmppBuffer</returns>
        internal static SmppBuffer FromByteArray(byte[] bytes)
        {
            return new SmppBuffer(bytes);
        }

        /// <summary>
        /// Converts an array of bytes, with the specified lenght, to a smppBuffer
        /// </summary>
        /// <param name="bytes">Array of bytes to convert</param>
        /// <param name="lenght">The desired lenght of the array</param>
        /// <returns>A SmppBuffer</returns>
        internal static SmppBuffer FromByteArray(byte[] bytes, int lenght)
        {
            return new SmppBuffer(bytes, lenght);
        }

        /// <summary>
        /// Converts SmppBuffer to a byte starting from offset
        /// </summary>
        /// <param name="offset">Current offset</param>
        /// <returns>A byte</returns>
        internal byte ToByte(ref int offset)
        {
            // Each ToXxx reader consumes from offset and leaves it just past what was read, so
            // reads can be chained.
            byte b = _buf[offset];
            offset++;
            return b;
        }

        /// <summary>
        /// Converts SmppBuffer to an array of bytes starting from offset to len
        /// </summary>
        /// <param name="offset">Current offset</param>
        /// <param name="len">The lenght of the array</param>
        /// <returns>An array of bytes</returns>
        internal byte[] ToByteArray(ref int offset, ushort len)
        {
            byte[] retBytes = new byte[len];
            for (int i = 0; i < len; i++)
            {
                retBytes[i] = _buf[offset];
                offset++;
            }
            return retBytes;
        }

        /// <summary>
        /// Converts a null terminated string to a smppBuffer
        /// </summary>
        /// <param name="s">The value to convert</param>
        /// <returns>A SmppBuffer</returns>
        internal static SmppBuffer FromCString(string s)
        {
            // Null is written like an empty string, as a single 0x00 terminator byte.
            if (s == null) s = string.Empty;

            s += Convert.ToChar(0x00).ToString();
            // ASCII encoding turns every non-ASCII character into '?', one byte per character.
            byte[] retBytes = System.Text.Encoding.ASCII.GetBytes(s);

            return new SmppBuffer(retBytes);
        }

        /// <summary>
        /// Converts SmppBuffer to a null terminated string starting from offset
        /// </summary>
        /// <param name="offset">Current offset</param>
        /// <returns>A string</returns>
        internal string ToCString(ref int offset)
        {
            int i = offset;
            try
            {
                // Scans to the terminator; with no 0x00 before the end the index throws and the
                // catch returns empty.
                while (_buf[i] != 0x00)
                {
                    i++;
                }

                if (i > offset)
                {
                    string text = System.Text.Encoding.ASCII.GetString(_buf, offset, i - offset);
                    offset = i + 1;
                    return text;
                }
                else
                {
                    // An empty string still consumes its terminator byte.
                    offset++;
                    return string.Empty;
                }
            }
            catch (Exception)
            {
                // On a missing terminator offset moves past the end of the buffer, so later reads
                // fail too.
                offset = i + 1;
                return String.Empty;
            }
        }

        /// <summary>
        /// Converts an array of bytes to a null terminated string 
        /// </summary>
        /// <param name="buf">The byte array</param>
        /// <returns>A string</returns>
        internal static string ToCString(byte[] buf)
        {
            if (buf == null) return null;
            if (buf.Length == 0) return string.Empty;

            int i = 0;
            // Stops at the first 0x00 or the end of the array, so an unterminated buffer decodes
            // whole.
            while (i < buf.Length && buf[i] != 0x00)
            {
                i++;
            }

            if (i > 0)
            {
                return System.Text.Encoding.ASCII.GetString(buf, 0, i); ;
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts a smppBuffer to a TLV class
        /// </summary>
        /// <param name="offset">Current offset</param>
        /// <returns>A TLV</returns>
        internal TLV ToTLV(ref int offset)
        {
            TLV tlv = new TLV(this, ref offset);
            return tlv;
        }

        /// <summary>
        /// Converts a string to a float smppBuffer
        /// </summary>
        /// <param name="s">The string to convert</param>
        /// <param name="len">The max lenght of the string</param>
        /// <returns>A SmppBuffer</returns>
        /// <exception cref="ArgumentOutOfRangeException"/>
        internal static SmppBuffer FromFString(string s, int len)
        {
            // len is the field size including the terminator, so a string must hold fewer than len
            // characters.
            if (!(len > 0))
            {
                throw new ArgumentOutOfRangeException("Len", "Must to be greater than zero");
            }

            if (string.IsNullOrEmpty(s))
            {
                // Null or empty yields just one 0x00 byte, not len bytes.
                s = string.Empty + Convert.ToChar(0x00).ToString();
            }
            else
            {
                //DR 9.1.2.1.4 If the string is shorter than defined length
                //the string will be padded with ascii null characters
                if (s.Length < len)
                {
                    // Pads to len - 1 characters then adds the terminator: "ab" with len 5 gives a
                    // b 00 00 00.
                    for (int i = s.Length; i < len - 1; i++)
                    {
                        s += Convert.ToChar(0x00).ToString();
                    }
                    s += Convert.ToChar(0x00).ToString();
                }
                else
                {
                    throw new ArgumentOutOfRangeException("S", "Too long");
                }
            }

            byte[] retBytes = System.Text.Encoding.ASCII.GetBytes(s);

            return new SmppBuffer(retBytes);
        }

        /// <summary>
        /// Converts smppBuffer to a string starting from offset to len
        /// </summary>
        /// <param name="len">The lenght ot the string</param>
        /// <param name="offset">Current offset</param>
        /// <returns>A string</returns>
        internal string ToFString(int len, byte bCodepage, ref int offset)
        {
            try
            {
                if (len > 0)
                {
                    string text;

                    // Data coding 0x08 is decoded as big-endian UTF-16 and 0x04 with code page
                    // 1251; anything else as ASCII.
                    if (bCodepage == 0x08)
                    {
                        text = Encoding.BigEndianUnicode.GetString(_buf, offset, len);
                    }
                    else if (bCodepage == 0x04)
                    {
                        var enc = System.Text.Encoding.GetEncoding(1251);
                        text = enc.GetString(_buf, offset, len);
                    }
                    else
                    {
                        text = System.Text.Encoding.ASCII.GetString(_buf, offset, len);
                    }

                    offset += len;

                    return text;
                }
                else
                {
                    return string.Empty;
                }
            }
            catch
            {
                // On a decode failure offset still moves past the len bytes of the field.
                offset += len;
                return string.Empty;
            }
        }

        /// <summary>
        /// Concatenates two smppBuffer
        /// </summary>
        /// <param name="x">First smppBuffer</param>
        /// <param name="y">Second smppBuffer</param>
        /// <returns>An smppBuffer that represents a concatenation of x and y</returns>
        public static SmppBuffer operator +(SmppBuffer x, SmppBuffer y)
        {
            // A side with a null buffer counts as zero bytes; x comes first, then y at x.Length.
            SmppBuffer R = new SmppBuffer(x.Length + y.Length);
            if (x._buf != null)
                x._buf.CopyTo(R._buf, 0);

            if (y._buf != null)
                y._buf.CopyTo(R._buf, x.Length);

            return R;
        }
    }
}
