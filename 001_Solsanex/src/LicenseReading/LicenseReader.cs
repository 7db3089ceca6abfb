/*
 * Parses license text into a LicenseEnvelope and decodes one body's data into a LicenseData. The
 * text has its CDATA sections and tags removed and is converted to bytes by
 * Base32Encoding.ToBytes. Those bytes are then read from a MemoryStream as a leading 'w' byte, an
 * 8-byte tick count for the issue date, and repeated bodies. ReadLicenseData separately walks a
 * stream of varint tags, each followed by a string or a date. Every read goes through the shared
 * Read8 buffer, so concurrent calls on one instance overwrite each other's bytes.
 */
namespace LicenseReading
{
    using System;
    using System.Linq;
    using System.Text;
    using System.IO;
    using System.Text.RegularExpressions;
    using Solsanex.License;

    internal class LicenseReader
    {
        private readonly System.Text.Encoding Utf8 = new UTF8Encoding(false);

        /// <summary>
        /// Scratch buffer reused by every one-byte and eight-byte read; its contents hold only
        /// until the next read.
        /// </summary>
        private readonly byte[] Read8 = new byte[8];

        /// <summary>
        /// Deserializes an object from string
        /// </summary>
        public LicenseEnvelope ReadEnvelope(byte[] Content)
        {
            var buffer = this.Utf8.GetString(Content);
            return this.ReadEnvelopeFromBase32(buffer);
        }

        public LicenseEnvelope ReadEnvelopeFromBase32(string Content)
        {
            // CDATA sections are dropped along with their content, and any other tag is removed
            // while the text between tags is kept.
            Content = RemoveCdata(Content);

            var decoded = Base32Encoding.ToBytes(Content);

            using (var stream = new MemoryStream(decoded))
                return this.ReadEnvelope(stream);
        }

        /// <summary>
        /// Removes HTML, XML tags & CDATA.
        /// </summary>
        private static string RemoveCdata(object Content)
        {
            string result = default;
            // The lazy '.*?' matches each CDATA section separately; without Singleline, '.' does
            // not cross line breaks, so only sections on one line match.
            string XML_CDATA_REGEX = $@"\<\!\[CDATA\[.*?\]\]\>";

            result = (string)Content;

            result = System.Text.RegularExpressions.Regex.Replace(result, XML_CDATA_REGEX, "");

            result = System.Text.RegularExpressions.Regex.Replace(result, "\u003c[^>]*>", "");

            return result;
        }

        /// <summary>
        /// Deserializes an object from stream
        /// </summary>
        private LicenseEnvelope ReadEnvelope(Stream Stream)
        {
            LicenseEnvelope result = default;

            // The first byte must be 'w'; any other value returns null rather than throwing.
            Stream.Read(this.Read8, 0, 1);

            if (this.Read8[0] != 'w')
            {
                return null;
            }

            result = new LicenseEnvelope();
            // Replaces the UtcNow default set by the LicenseEnvelope constructor with the stored
            // tick count.
            result.Date = ReadDate(Stream);

            // Each body is a varint version followed by two length-prefixed arrays, e.g. bytes 01
            // 02 AA BB 01 CC give Version 1, Data {AA,BB}, Signature {CC}.
            while (Stream.Position < Stream.Length)
            {
                var body = new LicenseBody();
                body.Version = ReadVarInt(Stream);
                body.Data = ReadByteArray(Stream);
                body.Signature = ReadByteArray(Stream);
                result.Body.Add(body);
            }

            return result;
        }

        /// <summary>
        /// Reads a DateTime value from a stream
        /// </summary>
        private DateTime ReadDate(Stream Stream)
        {
            DateTime result = default;
            long date_value = default;

            date_value = ReadLong(Stream);
            // The long is taken as Ticks, in 100-nanosecond units from DateTime.MinValue; values
            // outside DateTime's range throw ArgumentOutOfRangeException.
            result = new DateTime(date_value, DateTimeKind.Utc);

            return result;
        }

        private long ReadLong(Stream Stream)
        {
            uint i1 = default;
            uint i2 = default;
            long result = default;

            Stream.Read(this.Read8, 0, 8);
            // Bytes are little-endian, with Read8[0] least significant, e.g. 01 00 00 00 00 00 00
            // 00 gives 1.
            i1 = (uint)Read8[0] | ((uint)Read8[1] << 8) | ((uint)Read8[2] << 16) | ((uint)Read8[3] << 24);

            i2 = (uint)Read8[4] | ((uint)Read8[5] << 8) | ((uint)Read8[6] << 16) | ((uint)Read8[7] << 24); ;

            // Casting each uint to long before combining keeps i1 from sign-extending, and i2
            // supplies the top 32 bits.
            result = ((long)i2 << 32) | ((long)i1);

            return result;
        }

        /// <summary>
        /// Reads a base-128 varint: the low 7 bits of each byte, least significant group first,
        /// with the high bit meaning more bytes follow; e.g. AC 02 gives 0x2C | (0x02 &lt;&lt; 7) =
        /// 300. Returns -1 at end of stream, which ReadLicenseData uses as its stop signal.
        /// </summary>
        internal int ReadVarInt(Stream Stream)
        {
            int result = default;
            int num2 = default;
            byte num1 = default;
            int num3 = default;
            bool flag2 = default;

            result = 0;
            num2 = 0;

            // 0x23 is 35, so at most five bytes are read (shifts 0, 7, 14, 21, 28); a fifth byte
            // that still has its continue bit set throws FormatException.
            while (num2 != 0x23)
            {
                num3 = Stream.Read(this.Read8, 0, 1);

                if (num3 == 0)
                {
                    return -1;
                }

                num1 = this.Read8[0];
                result = result | ((num1 & 0x7f) << num2);
                num2 = num2 + 7;
                flag2 = (num1 & 0x80) != 0;

                if (flag2 == false)
                    return result;
            }

            throw new System.FormatException();
        }

        private string ReadString(Stream Stream)
        {
            byte[] num1 = default;
            string result = default;

            num1 = ReadByteArray(Stream);
            result = this.Utf8.GetString(num1);
            return result;
        }

        private byte[] ReadByteArray(Stream Stream)
        {
            int num1 = default;
            byte[] num2 = default;
            byte[] result = default;

            num1 = ReadVarInt(Stream);

            // The length must fit in the bytes left, so a -1 from end of stream or an oversized
            // length throws FormatException before allocating.
            if (num1 < 0 || num1 > Stream.Length - Stream.Position)
            {
                throw new System.FormatException();
            }

            num2 = new byte[num1];

            Stream.Read(num2, 0, num2.Length);

            result = num2;

            return result;
        }

        public LicenseData ReadLicenseData(byte[] License)
        {
            LicenseData result = default;

            result = new LicenseData();

            using (var stream = new MemoryStream(License))
            {
                // Tags match the Fields constants; an unknown tag consumes no value, so the next
                // byte is read as a tag.
                int ver = this.ReadVarInt(stream);

                while (ver >= 0)
                {
                    switch (ver)
                    {
                        case 2: result.Licensee = this.ReadString(stream); break;
                        case 3: result.Email = this.ReadString(stream); break;
                        case 4: result.PurchaseId = this.ReadString(stream); break;
                        case 5: result.PurchaseDate = this.ReadDate(stream); break;
                        case 6: result.ValidTill = this.ReadDate(stream); break;
                        case 7: result.ExpirationDate = this.ReadDate(stream); break;
                        case 10: result.ProductName = this.ReadString(stream); break;
                        case 11: result.ProductId = this.ReadString(stream); break;
                    }

                    ver = this.ReadVarInt(stream);
                }
            }

            return result;
        }
    }
}
