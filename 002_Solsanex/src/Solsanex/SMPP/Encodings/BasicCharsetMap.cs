namespace Solsanex.SMPP.Encodings
{
    /// <summary>
    /// GSM 7-bit default alphabet and its extension table (3GPP TS 23.038, 6.2.1 and 6.2.1.1).
    /// A '\0' entry has no character; 0x1B is the escape to the extension table.
    /// </summary>
    public class BasicCharsetMap : IGSMCharsetMap
    {
        internal static readonly char[] DefaultAlphabet =
            ("@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\u001bÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?" +
             "¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà").ToCharArray();

        internal static readonly char[] DefaultExtension = Extension(
            0x0A, '\f', 0x14, '^', 0x28, '{', 0x29, '}', 0x2F, '\\',
            0x3C, '[', 0x3D, '~', 0x3E, ']', 0x40, '|', 0x65, '€');

        public char[] CharacterSet
        {
            get { return (char[])DefaultAlphabet.Clone(); }
        }

        public char[] ExtensionSet
        {
            get { return (char[])DefaultExtension.Clone(); }
        }

        /// <summary>
        /// Builds a 128-entry table from pairs of septet value and character.
        /// </summary>
        internal static char[] Extension(params object[] pairs)
        {
            char[] table = new char[128];
            for (int i = 0; i < pairs.Length; i += 2)
            {
                table[(int)pairs[i]] = (char)pairs[i + 1];
            }
            return table;
        }
    }
}
