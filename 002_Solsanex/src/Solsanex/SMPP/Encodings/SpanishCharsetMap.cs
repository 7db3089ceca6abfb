namespace Solsanex.SMPP.Encodings
{
    /// <summary>
    /// Spanish national language tables (3GPP TS 23.038): the single shift table of A.2.2. The
    /// specification defines no Spanish locking shift table, so the default alphabet applies.
    /// </summary>
    public class SpanishCharsetMap : IGSMCharsetMap
    {
        private static readonly char[] SingleShift = BasicCharsetMap.Extension(
            0x09, 'ç', 0x0A, '\f', 0x14, '^', 0x28, '{', 0x29, '}', 0x2F, '\\',
            0x3C, '[', 0x3D, '~', 0x3E, ']', 0x40, '|', 0x41, 'Á', 0x49, 'Í', 0x4F, 'Ó', 0x55, 'Ú',
            0x61, 'á', 0x65, '€', 0x69, 'í', 0x6F, 'ó', 0x75, 'ú');

        public char[] CharacterSet
        {
            get { return (char[])BasicCharsetMap.DefaultAlphabet.Clone(); }
        }

        public char[] ExtensionSet
        {
            get { return (char[])SingleShift.Clone(); }
        }
    }
}
