/*
 * Converts between byte arrays and text at five bits per character, using the 32-symbol alphabet
 * A–Z then 2–7, with '=' padding to a multiple of eight characters. EncodeBase64 and DecodeBase64
 * pack and unpack bits most significant first, passing each 5-bit group through IntToChar or
 * CharToInt. The decoder also accepts lowercase letters, and it strips two strings looked up in
 * the string table before decoding.
 */
using System;
using Localization;

namespace App.Encoding
{
    /// <summary>
    /// Converting of binary data to text and vice versa, five bits per character.
    /// </summary>
    internal class Base64Codec
    {
        /// <summary>
        /// Decoding. From text to byte array.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static byte[] DecodeBase64(object data)
        {
            // A non-string argument fails in the cast, and null or empty text throws
            // ArgumentNullException.
            if (string.IsNullOrEmpty((string)data))
                throw new ArgumentNullException("data");

            string str = ((string)data)
                .Replace(GetResourceString(13924), "")
                .Replace(GetResourceString(13930), "")
                .TrimEnd(new char[] { '=' });

            // Trailing bits that do not fill a whole byte are dropped: 8 characters give 40/8 = 5
            // bytes, and 7 give 35/8 = 4.
            int byteCount = str.Length * 5 / 8;
            byte[] res = new byte[byteCount];

            byte cur = 0;
            // bitsRemaining counts the free low bits of cur, which is filled from its top bit
            // down.
            byte bitsRemaining = 8;
            int mask;
            int count = 0;

            for (int i = 0; i < str.Length; i++)
            {
                int value = CharToInt(str[i]);

                // With more than five bits free, the whole value fits. Otherwise its top bits
                // finish cur, the byte is stored and its low bits start the next one. Example:
                // with 3 bits free, the top 3 bits close the byte, the low 2 go to the top of the
                // next byte through value << 6, and 6 bits stay free.
                if (bitsRemaining > 5)
                {
                    mask = value << (bitsRemaining - 5);
                    cur = (byte)(cur | mask);
                    bitsRemaining -= 5;
                }
                else
                {
                    mask = value >> (5 - bitsRemaining);
                    cur = (byte)(cur | mask);
                    res[count++] = cur;
                    cur = (byte)(value << (3 + bitsRemaining));
                    bitsRemaining += 3;
                }
            }

            if (count != byteCount)
                res[count] = cur;

            return res;
        }

        /// <summary>
        /// Encoding. From byte array to text.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static string EncodeBase64(object data)
        {
            if (data == null || ((Array)data).Length == 0)
                throw new ArgumentNullException("data");

            // Rounds up to whole 40-bit groups of eight characters: 1 byte gives 8 characters and
            // 6 bytes give 16.
            int charCount = (int)Math.Ceiling(((Array)data).Length / 5d) * 8;
            char[] res = new char[charCount];

            byte cur = 0;
            // Here bitsRemaining counts the bits still needed to complete the 5-bit group held in
            // cur.
            byte bitsRemaining = 5;
            int count = 0;
            byte[] bytes = (byte[])data;

            for (int i = 0; i < bytes.Length; i++)
            {
                byte b = bytes[i];

                cur = (byte)(cur | b >> (8 - bitsRemaining));
                res[count++] = IntToChar(cur);

                // Fewer than 4 bits needed means at least 5 bits of b are left, which is enough
                // for another full group.
                if (bitsRemaining < 4)
                {
                    cur = (byte)(b >> (3 - bitsRemaining) & 31);
                    res[count++] = IntToChar(cur);
                    bitsRemaining += 5;
                }

                // The low bits of b that are not yet written start the next group. Example: for
                // the first byte, cur = b >> 3 is written, then bitsRemaining becomes 2 and cur
                // holds b's low 3 bits at the top of the group.
                bitsRemaining -= 3;
                cur = (byte)(b << bitsRemaining & 31);
            }

            // Writes the partial group and pads with '=', so a single byte gives two symbols and
            // six '='. Inputs whose length is a multiple of five bytes need no padding.
            if (count != charCount)
            {
                res[count++] = IntToChar(cur);
                while (count != charCount)
                    res[count++] = '=';
            }

            string str = new string(res);

            return str;
        }

        /// <summary>
        /// Convert char to number
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        private static int CharToInt(char ch)
        {
            // Uppercase and lowercase letters both map to 0–25 and the digits 2–7 map to 26–31.
            // Any other character throws.
            if (65 <= ch && ch <= 90)
                return ch - 65;

            else if (50 <= ch && ch <= 55)
                return ch - 24;

            else if (97 <= ch && ch <= 122)
                return ch - 97;

            throw new ArgumentException($"{ch} is not a defined in codepage GSM.", nameof(ch));
        }

        /// <summary>
        /// Convert number to char
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        private static char IntToChar(byte value)
        {
            // Only uppercase letters are produced.
            if (value < 26)
                return (char)(value + 65);

            else if (value < 32)
                return (char)(value + 24);

            throw new ArgumentException($"{value} is not a defined in codepage GSM.", nameof(value));
        }

        internal static string GetResourceString(int id)
        {
            return StringTable.ejz(id);
        }
    }
}
