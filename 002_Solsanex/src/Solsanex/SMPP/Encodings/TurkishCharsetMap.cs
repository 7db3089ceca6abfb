namespace Solsanex.SMPP.Encodings
{
    /// <summary>
    /// Turkish national language locking shift table (3GPP TS 23.038, A.3.1) and single shift
    /// table (A.2.1).
    /// </summary>
    public class TurkishCharsetMap : IGSMCharsetMap
    {
        /// <summary>
        /// One character per septet. Position 0x1B holds the escape character itself, which
        /// GSMEncoding skips.
        /// </summary>
        private static readonly char[] LockingShift =
            ("@£$¥€éùıòÇ\nĞğ\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\u001bŞşßÉ !\"#¤%&'()*+,-./0123456789:;<=>?" +
             "İABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§çabcdefghijklmnopqrstuvwxyzäöñüà").ToCharArray();

        /// <summary>
        /// Septet and character pairs; for example, 0x47 gives 'Ğ'.
        /// </summary>
        private static readonly char[] SingleShift = BasicCharsetMap.Extension(
            0x0A, '\f', 0x14, '^', 0x28, '{', 0x29, '}', 0x2F, '\\',
            0x3C, '[', 0x3D, '~', 0x3E, ']', 0x40, '|', 0x47, 'Ğ', 0x49, 'İ', 0x53, 'Ş',
            0x63, 'ç', 0x65, '€', 0x67, 'ğ', 0x69, 'ı', 0x73, 'ş');

        public char[] CharacterSet
        {
            // A copy each time, so callers cannot change the shared table.
            get { return (char[])LockingShift.Clone(); }
        }

        public char[] ExtensionSet
        {
            get { return (char[])SingleShift.Clone(); }
        }
    }
}
