using System;
using System.Collections.Generic;

namespace Solsanex.SMPP.Encodings
{
    /// <summary>
    /// GSM 03.38 7-bit alphabet packed eight septets into seven octets, least significant bit
    /// first (3GPP TS 23.038, 6.1.2.1.1). When the last octet leaves seven bits over, a zero
    /// septet there is taken as filling.
    /// </summary>
    public class GSMPackedEncoding : GSMEncoding
    {
        public GSMPackedEncoding()
        {
        }

        public GSMPackedEncoding(GSMEncoding encoding)
            : base(encoding.Alphabet, encoding.ExtensionAlphabet)
        {
        }

        public GSMPackedEncoding(char[] alphabet, char[] extension)
            : base(alphabet, extension)
        {
        }

        internal static byte[] Pack(IList<byte> septets)
        {
            byte[] packed = new byte[(septets.Count * 7 + 7) / 8];
            for (int i = 0; i < septets.Count; i++)
            {
                int bit = i * 7;
                int value = septets[i] & 0x7F;
                packed[bit / 8] |= (byte)(value << (bit % 8));
                if (bit % 8 > 1)
                    packed[bit / 8 + 1] |= (byte)(value >> (8 - bit % 8));
            }
            return packed;
        }

        internal static byte[] Unpack(byte[] bytes, int index, int count)
        {
            int septetCount = count * 8 / 7;
            byte[] septets = new byte[septetCount];
            for (int i = 0; i < septetCount; i++)
            {
                int bit = i * 7;
                int value = bytes[index + bit / 8] >> (bit % 8);
                if (bit % 8 > 1)
                    value |= bytes[index + bit / 8 + 1] << (8 - bit % 8);
                septets[i] = (byte)(value & 0x7F);
            }

            if (septetCount > 0 && count * 8 % 7 == 0 && septets[septetCount - 1] == 0)
                Array.Resize(ref septets, septetCount - 1);

            return septets;
        }

        /// <summary>
        /// Shifts a packed segment in place by the fill bits that put its first septet on a septet
        /// boundary after a user data header. Bits shifted past the last octet are lost.
        /// </summary>
        public static void brp(byte paddingBits, ArraySegment<byte> segment)
        {
            if (paddingBits == 0)
                return;

            byte[] array = segment.Array;
            for (int i = segment.Offset + segment.Count - 1; i >= segment.Offset; i--)
            {
                int value = array[i] << paddingBits;
                if (i > segment.Offset)
                    value |= array[i - 1] >> (8 - paddingBits);
                array[i] = (byte)value;
            }
        }

        /// <summary>
        /// Takes the fill bits of a received packed message off again: the result starts with the
        /// first septet on bit 0 and is as long as its septets need, a zero septet that ends on
        /// the last bit being taken as filling.
        /// </summary>
        public static byte[] GetByteArray(byte padding, byte[] msg)
        {
            if (padding == 0 || padding >= 8 || msg == null)
                return msg;

            byte[] result = new byte[msg.Length];
            for (int i = 0; i < msg.Length; i++)
            {
                int value = msg[i] >> padding;
                if (i + 1 < msg.Length)
                    value |= msg[i + 1] << (8 - padding);
                result[i] = (byte)value;
            }

            int bits = msg.Length * 8 - padding;
            int septets = bits / 7;
            byte[] unpacked = Unpack(result, 0, result.Length);
            if (septets > 0 && bits % 7 == 0 && (unpacked.Length < septets || unpacked[septets - 1] == 0))
                septets--;

            Array.Resize(ref result, (septets * 7 + 7) / 8);
            return result;
        }

        public override int GetByteCount(char[] chars, int index, int count)
        {
            return (ToSeptets(chars, index, count).Count * 7 + 7) / 8;
        }

        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
        {
            byte[] packed = Pack(ToSeptets(chars, charIndex, charCount));
            if (byteIndex + packed.Length > bytes.Length)
                throw new ArgumentException("bytes");

            Array.Copy(packed, 0, bytes, byteIndex, packed.Length);
            return packed.Length;
        }

        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            byte[] septets = Unpack(bytes, index, count);
            return FromSeptets(septets, 0, septets.Length).Length;
        }

        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            byte[] septets = Unpack(bytes, byteIndex, byteCount);
            string text = FromSeptets(septets, 0, septets.Length);
            if (charIndex + text.Length > chars.Length)
                throw new ArgumentException("chars");

            text.CopyTo(0, chars, charIndex, text.Length);
            return text.Length;
        }

        public override int GetMaxCharCount(int byteCount)
        {
            return byteCount * 8 / 7 + 1;
        }
    }
}
