using System;
using System.Collections.Generic;
using System.Text;

namespace Solsanex.SMPP.Encodings
{
    /// <summary>
    /// GSM 03.38 (3GPP TS 23.038) 7-bit alphabet, one septet per octet, as SMPP short_message
    /// carries it for data coding 0. A character of the extension table is written as the escape
    /// 0x1B followed by its septet. Characters outside both tables go through EncoderFallback.
    /// </summary>
    public class GSMEncoding : Encoding
    {
        internal const byte Escape = 0x1B;

        internal readonly char[] Alphabet;
        internal readonly char[] ExtensionAlphabet;

        private readonly Dictionary<char, byte> basicCodes = new Dictionary<char, byte>();
        private readonly Dictionary<char, byte> extensionCodes = new Dictionary<char, byte>();

        public GSMEncoding()
            : this(BasicCharsetMap.DefaultAlphabet, BasicCharsetMap.DefaultExtension)
        {
        }

        public GSMEncoding(char[] alphabet, char[] extension)
        {
            Alphabet = alphabet;
            ExtensionAlphabet = extension;

            for (int i = 0; i < alphabet.Length; i++)
            {
                // Skips the escape slot and empty slots, but slot 0 is kept even when it holds
                // '\0'. If a character repeats, its first position wins.
                if (i != Escape && (alphabet[i] != '\0' || i == 0) && !basicCodes.ContainsKey(alphabet[i]))
                    basicCodes.Add(alphabet[i], (byte)i);
            }
            for (int i = 0; i < extension.Length; i++)
            {
                // A character the main table already holds is never escaped, so the one-septet
                // form always wins.
                if (i != Escape && extension[i] != '\0' && !basicCodes.ContainsKey(extension[i]) && !extensionCodes.ContainsKey(extension[i]))
                    extensionCodes.Add(extension[i], (byte)i);
            }
        }

        /// <summary>
        /// Septets of the text; an extension character gives two.
        /// </summary>
        internal List<byte> ToSeptets(char[] chars, int index, int count)
        {
            // The capacity is one septet per character; extension characters grow the list past
            // it.
            List<byte> septets = new List<byte>(count);
            EncoderFallbackBuffer fallback = null;
            int end = index + count;

            for (int i = index; i < end; i++)
            {
                if (AddSeptets(chars[i], septets))
                    continue;

                if (fallback == null)
                    fallback = EncoderFallback.CreateFallbackBuffer();

                // A surrogate pair goes to the fallback as one unit and both chars are consumed. A
                // lone surrogate goes alone.
                bool pair = char.IsHighSurrogate(chars[i]) && i + 1 < end && char.IsLowSurrogate(chars[i + 1]);
                // When the fallback declines, nothing is written for this character.
                if (pair ? fallback.Fallback(chars[i], chars[i + 1], i) : fallback.Fallback(chars[i], i))
                {
                    while (fallback.Remaining > 0)
                    {
                        char c = fallback.GetNextChar();
                        // Replacement characters must themselves be in one of the tables, or
                        // encoding throws.
                        if (!AddSeptets(c, septets))
                            throw new EncoderFallbackException();
                    }
                }
                if (pair)
                    i++;
            }

            return septets;
        }

        private bool AddSeptets(char c, List<byte> septets)
        {
            byte code;
            if (basicCodes.TryGetValue(c, out code))
            {
                septets.Add(code);
                return true;
            }
            if (extensionCodes.TryGetValue(c, out code))
            {
                septets.Add(Escape);
                septets.Add(code);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Characters of a run of septets. A septet after the escape that the extension table
        /// lacks is read from the main table (3GPP TS 23.038, 6.2.1.1).
        /// </summary>
        internal string FromSeptets(byte[] septets, int index, int count)
        {
            StringBuilder sb = new StringBuilder(count);
            DecoderFallbackBuffer fallback = null;
            int end = index + count;

            for (int i = index; i < end; i++)
            {
                byte b = septets[i];
                char c = '\0';

                // An escape followed by a value under 0x80 is read as a pair. A trailing escape,
                // or one before a byte of 0x80 or more, goes to the fallback.
                if (b == Escape && i + 1 < end && septets[i + 1] < 0x80)
                {
                    byte next = septets[++i];
                    // If the extension slot is empty, the main table gives the character.
                    c = next < ExtensionAlphabet.Length && ExtensionAlphabet[next] != '\0' ? ExtensionAlphabet[next] : Alphabet[next];
                    // An escape after an escape decodes as a space.
                    if (next == Escape)
                        c = ' ';
                }
                else if (b < 0x80 && b != Escape && (b == 0 || Alphabet[b] != '\0'))
                {
                    // Byte 0 always decodes from slot 0; other empty slots go to the fallback.
                    c = Alphabet[b];
                }
                else
                {
                    if (fallback == null)
                        fallback = DecoderFallback.CreateFallbackBuffer();

                    // The fallback gets the one undecodable byte and its index.
                    if (fallback.Fallback(new[] { b }, i))
                    {
                        while (fallback.Remaining > 0)
                            sb.Append(fallback.GetNextChar());
                    }
                    continue;
                }

                sb.Append(c);
            }

            return sb.ToString();
        }

        public override int GetByteCount(char[] chars, int index, int count)
        {
            // Counting runs the full encoding, so it costs as much as GetBytes.
            return ToSeptets(chars, index, count).Count;
        }

        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
        {
            List<byte> septets = ToSeptets(chars, charIndex, charCount);
            // Room is checked before any byte is copied, so a short buffer throws and leaves it
            // untouched.
            if (byteIndex + septets.Count > bytes.Length)
                throw new ArgumentException("bytes");

            septets.CopyTo(bytes, byteIndex);
            return septets.Count;
        }

        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            return FromSeptets(bytes, index, count).Length;
        }

        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            string text = FromSeptets(bytes, byteIndex, byteCount);
            if (charIndex + text.Length > chars.Length)
                throw new ArgumentException("chars");

            text.CopyTo(0, chars, charIndex, text.Length);
            return text.Length;
        }

        public override int GetMaxByteCount(int charCount)
        {
            // At most two septets per character, plus one pair spare. For example, 10 characters
            // give 22.
            return (charCount + 1) * 2;
        }

        public override int GetMaxCharCount(int byteCount)
        {
            // For example, 10 bytes give 11.
            return byteCount + 1;
        }
    }
}
