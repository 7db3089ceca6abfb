/*
 * Holds a concatenate-in-header flag, a headers length and a message length behind get/set pairs
 * with no checks, so each getter returns the last value set, or false or zero before any set.
 */
namespace StatusFlags
{
    internal class StatusFlagHolder
    {
        private bool _concatenateInHeader;
        /// <summary>
        /// Stored as one byte, so a headers length can only be 0 to 255.
        /// </summary>
        private byte _headersLength;
        private ushort _messageLength;

        public bool GetConcatenateInHeader()
        {
            return this._concatenateInHeader;
        }

        public void SetConcatenateInHeader(bool value)
        {
            this._concatenateInHeader = value;
        }

        public byte GetHeadersLength()
        {
            return this._headersLength;
        }

        public void SetHeadersLength(byte value)
        {
            this._headersLength = value;
        }

        public ushort GetMessageLength()
        {
            return this._messageLength;
        }

        public void SetMessageLength(ushort value)
        {
            this._messageLength = value;
        }
    }
}
