using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Bootstrapper;
using Diagnostics2;
using Localization;

namespace App.Serialization
{
    using Encoding = System.Text.Encoding;

    /// <summary>
    /// Writes one entry at a time: the key and a separator in the writer's encoding, then the
    /// formatted value in a caller-chosen encoding.
    /// </summary>
    internal class SortedEntryWriter
    {
        private readonly Stream stream;
        private readonly SortedList<string, string> entries;
        private readonly Encoding encoding;
        private byte[] headerBytes;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SortedEntryWriter(Stream stream, SortedList<string, string> entries, Encoding encoding)
        {
            Bootstrap.enb();
            this.stream = stream;
            this.entries = entries;
            this.encoding = encoding;
            // The header is encoded once here; WriteHeader only writes these cached bytes.
            this.headerBytes = this.encoding.GetBytes(StringTable.ejz(258));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteKey(string key)
        {
            WriteEntry(key, (string)ResolveTextResource(10070));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteEntry(string key, string format)
        {
            string value;
            // A missing key leaves value null, and String.Format renders a null argument as empty
            // text, so the key and separator are still written.
            entries.TryGetValue(key, out value);
            WriteRecord(key, value, format);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteRecord(string key, object value, string format)
        {
            WriteFormatted(key, value, format, this.encoding);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteFormatted(string key, object value, string format, Encoding valueEncoding)
        {
            // Key and separator are always encoded with the writer's own encoding, even when
            // valueEncoding differs.
            byte[] keyBytes = (byte[])EncodeText(this.encoding, ConcatStrings(key, ResolveTextResource(10080)));
            WriteBytes(stream, keyBytes, 0, keyBytes.Length);
            // No separator or terminator is added after the value; any delimiter must come from
            // the format string.
            byte[] valueBytes = (byte[])EncodeText(valueEncoding, FormatText(format, value));
            WriteBytes(stream, valueBytes, 0, valueBytes.Length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteHeader()
        {
            WriteBytes(stream, this.headerBytes, 0, this.headerBytes.Length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static SortedEntryWriter()
        {
            RunWriterStartup();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveTextResource(int id)
        {
            return StringTable.ejz(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            return String.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeText(object encoding, object text)
        {
            return ((Encoding)encoding).GetBytes((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteBytes(object stream, object buffer, int offset, int count)
        {
            ((Stream)stream).Write((byte[])buffer, offset, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatText(object format, object value)
        {
            // The format string must reference only argument 0, or String.Format throws
            // FormatException.
            return String.Format((string)format, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunWriterStartup()
        {
            StaticInitializer.kLjw4iIsCLsZtxc4lksN0j();
        }
    }
}
