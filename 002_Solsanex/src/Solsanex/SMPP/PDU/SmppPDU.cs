using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// Base of every SMPP PDU: the header, the client it came from or goes to, and the encodings its
    /// text is coded with.
    /// </summary>
    public abstract class SmppPDU
    {
        private EncodingMapper _encodings;

        /// <summary>
        /// Creates a PDU with the header given.
        /// </summary>
        protected SmppPDU(SmppHeader header)
        {
            Header = header;
        }

        /// <summary>
        /// Command id, status and sequence number.
        /// </summary>
        public SmppHeader Header { get; }

        /// <summary>
        /// The client that received or sends this PDU, or null.
        /// </summary>
        public SmppClientBase Client { get; private set; }

        internal void SetClient(SmppClientBase client)
        {
            Client = client;
        }

        /// <summary>
        /// The mapper the builder coded the text with; null when none was set.
        /// </summary>
        internal EncodingMapper GetEncodings()
        {
            return _encodings;
        }

        internal void SetEncodingMapper(EncodingMapper mapper)
        {
            _encodings = mapper;
        }
    }
}
