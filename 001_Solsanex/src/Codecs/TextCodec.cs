/*
 * Converts raw bytes to a text form and back. Encode passes most printable ASCII through as-is and
 * escapes every other byte using a string-table prefix and format string. Decode reads the text
 * line by line and turns each '=' plus two hex digits into one byte. The methods share no state,
 * so one instance can serve any number of calls.
 */
using System;
using System.IO;
using System.Text;
using Solsanex.MMS.Codec;

namespace Codecs
{
    [Serializable]
    internal class TextCodec : IByteTransform
    {
        public byte[] Encode(byte[] src)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < src.Length; i++)
            {
                byte value = src[i];
                // This covers 33–126 except 61, so space, control bytes, '=' itself and bytes
                // above 126 all take the escaped path; escaping '=' stops a literal '=' from being
                // read back as an escape by Decode.
                bool printable = (value >= 33 && value <= 60) || (value >= 62 && value <= 126);
                if (printable)
                {
                    stringBuilder.Append((char)value);
                }
                else
                {
                    stringBuilder.Append(Resources3.StringTable.cvp(27044));
                    stringBuilder.Append(value.ToString(Resources3.StringTable.cvp(27896)));
                }
            }
            return Encoding.Default.GetBytes(stringBuilder.ToString());
        }

        public byte[] Decode(byte[] src)
        {
            string text = Encoding.ASCII.GetString(src);
            MemoryStream memoryStream = new MemoryStream(1024);
            // Splitting on '\n' drops the newline characters themselves, so line breaks in the
            // text never appear in the output bytes.
            string[] lines = text.Split(new char[1]
            {
                '\n'
            });
            for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
            {
                char[] chars = lines[lineIndex].ToCharArray();
                for (int index = 0; index < chars.Length; index++)
                {
                    if (chars[index] == '=')
                    {
                        index++;
                        // An '=' at the end of a line or just before '\r' writes nothing;
                        // otherwise the next two chars are parsed as hex, e.g. "A=3DB" yields 65,
                        // 61, 66.
                        if (index < chars.Length && chars[index] != '\r')
                        {
                            string value = new string(chars, index, 2);
                            memoryStream.WriteByte(Convert.ToByte(value, 16));
                        }
                        // Steps onto the second hex digit; the loop's own increment then moves
                        // past it.
                        index++;
                    }
                    else
                    {
                        // Any other char, including a '\r' not preceded by '=', is written as its
                        // ASCII code.
                        memoryStream.WriteByte(Convert.ToByte(chars[index]));
                    }
                }
            }
            return memoryStream.ToArray();
        }

        public string Label()
        {
            return Resources3.StringTable.cvp(27600);
        }
    }
}
