namespace App.Encoding {

    using System;
    using System.Text;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Base64 transform: Encode produces Base64 text as bytes, and Decode reverses it while
    /// tolerating stray characters.
    /// </summary>
    [Serializable]
    internal class Base64Codec : Solsanex.MMS.Codec.IByteTransform {

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Base64Codec() => InitializeResources();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Base64Codec()
          : base()
        {
            PrepareCodec();
        }

        // Encodes a byte array as Base64 text in the default encoding
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Encode(byte[] data) {
            string text = ToBase64(data) as string;
            // Encoding.Default is the machine's ANSI code page; Base64 output is pure ASCII, so
            // the bytes are the same on any ASCII-compatible code page.
            return (byte[])EncodeText(GetDefaultEncoding(), text);
        }

        // Decodes Base64 text, skipping characters outside the Base64 alphabet; returns the input on failure
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Decode(byte[] data) {
            byte[] result;
            try {
                StringBuilder s = new StringBuilder();
                for (int i = 0; i < data.Length; i++) {
                    byte c = data[i];
                    // Accepts '/', digits, letters, '=' and '+'; the range 47–57 starts at '/' so
                    // one span covers both '/' and the digits. Line breaks and spaces are dropped,
                    // so wrapped text decodes.
                    bool valid = (c >= 47 && c <= 57)
                        || (c >= 65 && c <= 90)
                        || (c >= 97 && c <= 122)
                        || c == 61
                        || c == 43;
                    if (valid) {
                        AppendChar(s, (char)c);
                    }
                }
                // After filtering, a length that is not a multiple of four or misplaced padding
                // makes this throw, which the catch below handles.
                result = (byte[])FromBase64Text(s.ToString());
            } catch (Exception ex) {
                Console.WriteLine((string)GetErrorMessage(ex));
                // On failure the original bytes are returned, so callers cannot tell an
                // undecodable input from raw data without checking the result.
                result = data;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public string Label() {
            return Resources3.StringTable.cvp(27636);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64(object data) {
            return Convert.ToBase64String((byte[])data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDefaultEncoding() {
            return System.Text.Encoding.Default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeText(object encoding, object text) => ((System.Text.Encoding)encoding).GetBytes((string)text);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendChar(object builder, char c) => ((StringBuilder)builder).Append(c);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FromBase64Text(object text) {
            return Convert.FromBase64String((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetErrorMessage(object exception) => ((Exception)exception).Message;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PrepareCodec() {
            Bootstrap3.Bootstrapper.cyp();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeResources() {
            Bootstrap4.RuntimeBootstrap.kLjw4iIsCLsZtxc4lksN0j();
        }
    }
}
