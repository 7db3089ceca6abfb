namespace Mime
{
    #region Using Directives

    using System.IO;
    using System.Text;
    using ElementCollections;
    using Mime.Headers;
    using MimeDecoding;
    using Resources3;

    #endregion

    internal class ResourceReader : MimePart
    {
        #region Constructors

        #region ResourceReader
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public ResourceReader()
        {
            // The part list is tied to this part as its owner.
            parts = new ElementList(this);
        }
        #endregion

        #endregion

        #region Properties

        #region TransferEncoding
        /// <summary>
        /// Gets the transfer encoding from the headers, or the default one when it is not set.
        /// </summary>
        public override string ReadTransferEncoding()
        {
            // When no transfer encoding header is present, a fixed default is returned instead of null.
            MimeHeader header = ((Cache.ConfigCache)headers).GetItem(StringTable.cvp(408));
            if (header == null)
                return StringTable.cvp(462);

            return header.Value;
        }

        /// <summary>
        /// Sets the transfer encoding header.
        /// </summary>
        public override void WriteTransferEncoding(string value)
        {
            HeaderEntry entry = new HeaderEntry(StringTable.cvp(474), value);
            // Setting replaces any existing transfer encoding header under the same key.
            ((Cache.ConfigCache)headers).SetItem(StringTable.cvp(408), entry);
        }
        #endregion

        #endregion

        #region Methods Public

        #region Load
        /// <summary>
        /// Creates a part from its text.
        /// </summary>
        public static ResourceReader Load(object text)
        {
            ResourceReader part = new ResourceReader();
            // The text is taken as a string and turned into ASCII bytes, so any non-ASCII
            // character is replaced before parsing.
            byte[] data = Encoding.ASCII.GetBytes((string)text);
            int position = 0;
            // Headers are parsed first; position then points past them, where the content begins.
            part.SetHeaders(MimeParser.ReadPart(data, ref position));
            MimeParser.WriteContentByType(part, data, ref position);
            return part;
        }
        #endregion

        #region OpenStream
        /// <summary>
        /// Gets the encoded content as a stream.
        /// </summary>
        public Stream OpenStream()
        {
            // The caller receives the encoded form, not the decoded content.
            return BuildEncodedStream(false);
        }
        #endregion

        #region ToString
        /// <summary>
        /// Converts object to string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            Stream s = BuildEncodedStream(false);
            // The whole encoded stream is read into one buffer sized from its Length, so the
            // stream must report a length and fit in a single array.
            byte[] buffer = new byte[s.Length];
            s.Read(buffer, 0, buffer.Length);
            return Encoding.Default.GetString(buffer, 0, buffer.Length);
        }
        #endregion

        #endregion
    }
}
