namespace LicenseReading
{
    using System;
    using System.IO;

    /// <summary>
    /// Base32 of RFC 4648: A-Z and 2-7, five bits per character, '=' padding.
    /// </summary>
    internal static class Base32Encoding
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        /// <summary>
        /// Decodes the text; white space and padding are skipped, letters may be in either case,
        /// and bits left over at the end that do not fill a byte are dropped.
        /// </summary>
        public static byte[] ToBytes(string input)
        {
            if (input == null) throw new ArgumentNullException("input");

            var output = new MemoryStream(input.Length * 5 / 8);
            int buffer = 0;
            int bits = 0;

            foreach (char c in input)
            {
                if (c == '=' || char.IsWhiteSpace(c)) continue;

                int value = Alphabet.IndexOf(char.ToUpperInvariant(c));
                if (value < 0) throw new FormatException();

                buffer = (buffer << 5) | value;
                bits += 5;
                if (bits >= 8)
                {
                    bits -= 8;
                    output.WriteByte((byte)(buffer >> bits));
                    buffer &= (1 << bits) - 1;
                }
            }

            return output.ToArray();
        }
    }
}
