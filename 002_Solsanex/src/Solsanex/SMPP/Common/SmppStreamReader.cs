/*
 * Reads length-prefixed SMPP PDUs from a stream through a reusable byte buffer, with an optional
 * proxy endpoint header checked at the start. ReadPduBytes gets the 4-byte length through
 * GetInteger, checks it, and copies the rest of the PDU from the buffer, refilling it through
 * FillBuffer as needed. The fields offset and dataLen mark the unread part of the buffer and are
 * shared by every read method. TryReadPdu refills the buffer itself, which replaces any bytes not
 * yet consumed.
 */
using System;
using System.IO;
using Endpoints;
using Solsanex.SMPP.PDU;
using Serialization;

namespace Solsanex.SMPP.Common
{
    public class SmppStreamReader : IDisposable
    {    
        private Stream stream;

        private int bufferSize;

        /// <summary>
        /// Created by FillBuffer on first use; the unread bytes lie between offset and dataLen.
        /// </summary>
        private byte[] buffer = null;

        private int offset = 0;

        private int dataLen = 0;

        private SmppReader reader;

        public SmppStreamReader(Stream stream, int bufferSize = 4096)
        {
            this.stream = stream;
            this.bufferSize = bufferSize;
        }

        public SmppStreamReader(Stream stream, EncodingMapper mapper, int bufferSize = 4096)
        {
            this.stream = stream;
            this.bufferSize = bufferSize;
            this.reader = new SmppReader(mapper);
        }

        public void Dispose()
        {
            if (stream != null)
            {
                stream.Dispose();
            }
        }

        /// <summary>
        /// A reader built with the constructor that takes no mapper gets one with a null mapper
        /// here.
        /// </summary>
        public SmppPDU ReadPDU()
        {
            if (reader == null)
            {
                reader = new SmppReader(null);
            }
            return reader.ReadPDU(ReadPduBytes());
        }

        internal byte[] ReadPduBytes()
        {
            int len = GetInteger();

            // The length counts its own 4 bytes, so 16 is the smallest accepted value.
            if (len > 1048576) // maximal PDU length
                throw new SmppReaderException("Invalid length of PDU: " + len, 0, CommandStatus.ESME_RINVCMDLEN);

            if (len < 16)
                throw new SmppReaderException("Invalid length of PDU - should be at least 16 octets :" + len, 0, CommandStatus.ESME_RINVCMDLEN);

            byte[] ret = new byte[len];

            // The length is written back big-endian, so the result holds the whole PDU with its
            // header; a length of 16 gives 00 00 00 10.
            ret[0] = (byte)((len >> 24) & 0xFF);
            ret[1] = (byte)((len >> 16) & 0xFF);
            ret[2] = (byte)((len >> 8) & 0xFF);
            ret[3] = (byte)(len & 0xFF);

            int offset = 4;

            while (offset < len)
            {
                int toRead = len - offset;
                int availiable = dataLen - this.offset;

                if (availiable == 0)
                {
                    // A remainder larger than the buffer is read straight into the result, and a
                    // short read just loops again.
                    if (toRead > bufferSize)
                    {
                        int read = stream.Read(ret, offset, toRead);
                        if (read == 0)
                            throw new EndOfStreamException();

                        offset += read;
                        this.offset = 0;
                        dataLen = 0;
                    }
                    else
                    {
                        FillBuffer();
                    }
                    continue;
                }

                int toCopy = Math.Min(availiable, toRead);
                Array.Copy(buffer, this.offset, ret, offset, toCopy);
                this.offset += toCopy;
                offset += toCopy;
            }
            return ret;
        }

        private int GetInteger()
        {
            int result = 0;

            for (int i = 0; i < 4; i++)
            {
                if (offset == dataLen)
                    FillBuffer();

                // Bytes are combined big-endian: 00 00 01 02 gives 256 + 2 = 258.
                result = result | (buffer[offset++] << 8 * (3 - i));
            }

            return result;
        }

        internal int FillBuffer()
        {
            if (buffer == null)
            {
                buffer = new byte[bufferSize];
            }

            // The read may return fewer bytes than bufferSize, and a return of 0 is treated as end
            // of stream.
            int read = stream.Read(buffer, 0, bufferSize);

            if (read == 0)
                throw new EndOfStreamException();

            offset = 0;
            dataLen = read;
            return dataLen;
        }

        internal bool TryReadPdu(out EndpointParser.EndpointInfo endpoint)
        {
            endpoint = null;
            int available = FillBuffer();
            // Sixteen bytes or fewer returns false, but those bytes stay in the buffer for the
            // next read.
            if (available <= 16)
            {
                return false;
            }

            var headerReader = new BinaryBufferReader(buffer, offset, available);

            if (headerReader.MatchesBufferAtPosition(EndpointParser.ProxySignatures.BinaryHeader.Signature))
            {
                endpoint = EndpointParser.ParseEndpointInfo(headerReader);
                // The offset moves past the header so the next PDU read starts after it.
                offset = headerReader.Position;
                return true;
            }

            if (headerReader.MatchesBufferAtPosition(EndpointParser.ProxySignatures.TextHeader.Prefix))
            {
                endpoint = EndpointParser.ParseEndpointLine(headerReader);
                offset = headerReader.Position;
                return true;
            }

            return false;
        }
    }
}
