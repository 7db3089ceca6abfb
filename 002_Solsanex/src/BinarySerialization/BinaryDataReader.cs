/*
 * Decodes Base64 text into an archive: ReadFromString strips characters matched by two patterns,
 * decodes the Base64, checks a leading marker byte, then reads a UTC timestamp and chunks until
 * the stream ends. DeserializeRecord separately reads a tagged record in which each field is a
 * 7-bit encoded tag followed by its value, stopping when a tag read hits end of stream. All
 * numbers are little-endian, and strings and byte arrays carry a 7-bit encoded length prefix.
 * ReadArchive, ReadInt64 and Read7BitInt share one scratch buffer, so concurrent calls on the same
 * instance overwrite each other's bytes.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using App.Encoding;
using Localization;
using be;
using bf;
using bg;

namespace BinarySerialization
{
    /// <summary>
    /// Binary data reader
    /// </summary>
    internal class BinaryDataReader
    {
        #region Class members

        /// <summary>
        /// UTF-8 without a byte order mark, used by ReadString to decode field values.
        /// </summary>
        private readonly Encoding _fieldEncoding;

        /// <summary>
        /// Scratch space for single bytes and 8-byte integers; each read overwrites it.
        /// </summary>
        private readonly byte[] _buffer;


        #endregion
        #region .ctor

        /// <summary>
        /// Class constructor
        /// </summary>
        public BinaryDataReader()
        {
            _fieldEncoding = new UTF8Encoding(false);
            _buffer = new byte[16];
        }

        #endregion
        #region Read methods

        /// <summary>
        /// Read archive from UTF-8 encoded text bytes
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public Archive Deserialize(byte[] o)
        {
            // The Base64 characters are ASCII, so UTF-8 decoding passes them through unchanged to
            // ReadFromString.
            string text = Encoding.UTF8.GetString(o);
            return ReadFromString(text);
        }

        /// <summary>
        /// Read archive from Base64 text
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public Archive ReadFromString(string o)
        {
            // Cleaning runs before decoding, so characters matched by the patterns never reach the
            // Base64 decoder.
            o = CleanText(o);
            byte[] data = (byte[])Base64Codec.DecodeBase64(o);

            using (MemoryStream mem = new MemoryStream(data))
            {
                return ReadArchive(mem);
            }
        }

        /// <summary>
        /// Read license record
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public LicenseInfo DeserializeRecord(byte[] o)
        {
            LicenseInfo info = new LicenseInfo();

            using (MemoryStream mem = new MemoryStream(o))
            {
                // Read7BitInt returns -1 at end of stream, which ends the loop. The default case
                // reads nothing, so any value bytes after an unlisted tag are read next as a tag.
                int field = Read7BitInt(mem);
                while (field >= 0)
                {
                    switch (field)
                    {
                        case 2:
                            info.Source = ReadString(mem);
                            break;
                        case 3:
                            info.Description = ReadString(mem);
                            break;
                        case 4:
                            info.Identifier = ReadString(mem);
                            break;
                        case 5:
                            // Each date is eight little-endian bytes of ticks, decoded by
                            // ReadDateTime.
                            info.IssueDate = new DateTime?(ReadDateTime(mem));
                            break;
                        case 6:
                            info.ValidFrom = new DateTime?(ReadDateTime(mem));
                            break;
                        case 7:
                            info.ValidTo = new DateTime?(ReadDateTime(mem));
                            break;
                        case 10:
                            info.Author = ReadString(mem);
                            break;
                        case 11:
                            info.Title = ReadString(mem);
                            break;
                        default:
                            break;
                    }

                    field = Read7BitInt(mem);
                }
            }

            return info;
        }

        /// <summary>
        /// Remove unwanted characters from text
        /// </summary>
        private static string CleanText(string o)
        {
            string s = Regex.Replace(o, StringTable.GetString(14174), "");
            s = Regex.Replace(s, StringTable.GetString(14196), "");

            return s;
        }

        /// <summary>
        /// Read archive from stream
        /// </summary>
        private Archive ReadArchive(Stream o)
        {
            o.Read(_buffer, 0, 1);
            // A wrong marker byte returns null rather than throwing, so callers must check the
            // result.
            if (_buffer[0] != 119)
                return null;

            Archive archive = new Archive();
            archive.Timestamp = ReadDateTime(o);

            // Uses Position and Length, so the stream must be seekable, as the MemoryStream from
            // ReadFromString is; each chunk is a 7-bit count followed by two length-prefixed byte
            // arrays.
            while (o.Position < o.Length)
            {
                Chunk chunk = new Chunk();
                chunk.Count = Read7BitInt(o);
                chunk.Payload = ReadBytes(o);
                chunk.Data = ReadBytes(o);
                archive.Chunks.Add(chunk);
            }

            return archive;
        }

        /// <summary>
        /// Read DateTime
        /// </summary>
        private DateTime ReadDateTime(Stream o)
        {
            DateTime s = DateTime.MinValue;

            long val = ReadInt64(o);
            // Ticks outside the DateTime range make this constructor throw
            // ArgumentOutOfRangeException.
            s = new DateTime(val, DateTimeKind.Utc);

            return s;
        }

        /// <summary>
        /// Read 64 bit integer
        /// </summary>
        private long ReadInt64(Stream o)
        {
            o.Read(_buffer, 0, 8);
            // Bytes 0 to 3 form the low word and 4 to 7 the high word; both are built as uint so
            // the low word is not sign-extended when combined, e.g. 01 00 00 00 00 00 00 00 yields
            // 1.
            uint lo = (uint)_buffer[0] << 0
                | (uint)_buffer[1] << 8
                | (uint)_buffer[2] << 16
                | (uint)_buffer[3] << 24;
            uint hi = (uint)_buffer[4] << 0
                | (uint)_buffer[5] << 8
                | (uint)_buffer[6] << 16
                | (uint)_buffer[7] << 24;

            return ((long)hi << 32) | lo;
        }

        /// <summary>
        /// Read 7 bit encoded int value
        /// </summary>
        internal int Read7BitInt(Stream o)
        {
            int res = 0;
            int shl = 0;
            bool more = false;
            do
            {
                // Each byte adds 7 bits; after five bytes shl is 35, so a sixth continuation byte
                // throws. Example: 0xAC 0x02 gives 0x2C | (0x02 << 7) = 44 + 256 = 300.
                if (shl == 35)
                    throw new FormatException(StringTable.GetString(14224));

                // Running out of bytes returns -1, even partway through a value.
                if (o.Read(_buffer, 0, 1) == 0)
                    return -1;

                byte b = _buffer[0];

                res |= (b & 0x7f) << shl;
                shl += 7;
                more = (b & 0x80) != 0;
            } while (more);

            return res;
        }

        /// <summary>
        /// Read string
        /// </summary>
        private string ReadString(Stream o)
        {
            string s = null;

            byte[] buffer = ReadBytes(o);
            s = _fieldEncoding.GetString(buffer);

            return s;
        }

        /// <summary>
        /// Read byte array
        /// </summary>
        private byte[] ReadBytes(Stream o)
        {
            byte[] res = null;

            int count = Read7BitInt(o);
            // A -1 from end of stream, or a negative value from bits reaching the sign bit, is
            // rejected here.
            if (count < 0)
                throw new FormatException();
            // On seekable streams a length longer than the remaining bytes throws before the array
            // is allocated.
            if (o.CanSeek && count > o.Length - o.Position)
                throw new EndOfStreamException();

            res = new byte[count];
            o.Read(res, 0, res.Length);

            return res;
        }

        #endregion
    }
}
