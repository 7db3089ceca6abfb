using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Solsanex.MMS;
using Xunit;

namespace Solsanex.Tests.MMS
{
    public class MMSMessageTests
    {
        /// <summary>
        /// Text strings in this encoding end in a NUL byte.
        /// </summary>
        private static byte[] Text(string s) => Encoding.ASCII.GetBytes(s + "\0");

        [Fact]
        public void DecodeReadsHeadersAndParts()
        {
            var m = new List<byte> { 0x8C, 0x84 };                         // X-Mms-Message-Type: m-retrieve-conf
            m.Add(0x98); m.AddRange(Text("T1"));                           // X-Mms-Transaction-Id
            m.Add(0x8B); m.AddRange(Text("id-7"));                         // Message-ID
            m.AddRange(new byte[] { 0x8D, 0x92 });                         // X-Mms-MMS-Version 1.2
            // 0x04 is the length, then 0x6553F100 big-endian is 1700000000 seconds since the Unix
            // epoch, 2023-11-14 22:13:20.
            m.AddRange(new byte[] { 0x85, 0x04, 0x65, 0x53, 0xF1, 0x00 }); // Date 1700000000 s
            // 0x06 is the length and 0x80 the absolute token, then 0x6553F13C is 1700000060.
            m.AddRange(new byte[] { 0x87, 0x06, 0x80, 0x04, 0x65, 0x53, 0xF1, 0x3C }); // X-Mms-Delivery-Time, absolute, 60 s later
            // 0x10 is the value length: 0x80 plus the 15 bytes of "+111/TYPE=PLMN" and its NUL.
            m.AddRange(new byte[] { 0x89, 0x10, 0x80 }); m.AddRange(Text("+111/TYPE=PLMN")); // From
            m.Add(0x97); m.AddRange(Text("+222/TYPE=PLMN"));               // To
            // 0x04 is the length: the charset byte 0xEA (106, UTF-8) plus the 3 bytes of "Hi" and
            // its NUL.
            m.AddRange(new byte[] { 0x96, 0x04, 0xEA }); m.AddRange(Text("Hi")); // Subject, UTF-8
            m.Add(0x84); m.AddRange(Text("application/vnd.wap.multipart.mixed"));
            var head = new List<byte>(Text("text/plain")) { 0x85 };        // Content-Type; Name=
            head.AddRange(Text("hello.txt"));
            m.Add(0x01);                                                   // one part
            // Header length (22) and data length (5), each one byte here because both are below
            // 128.
            m.Add((byte)head.Count); m.Add(0x05);
            m.AddRange(head); m.AddRange(Encoding.ASCII.GetBytes("Hello"));

            var message = MMSMessage.Decode(new MemoryStream(m.ToArray()));

            Assert.Equal(MessageTypes.RetrieveConf, message.Header.MessageType);
            Assert.Equal("T1", message.Header.TransactionId);
            Assert.Equal("id-7", message.Header.MessageID);
            Assert.Equal(1, message.Header.MMSVersionMajor);
            Assert.Equal(2, message.Header.MMSVersionMinor);
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20), message.Header.Date);
            Assert.Equal(new DateTime(2023, 11, 14, 22, 14, 20), message.Header.DeliveryTime);
            Assert.Equal("+111/TYPE=PLMN", message.Header.From);
            Assert.Equal("+222/TYPE=PLMN", message.Header.To);
            Assert.Equal("Hi", message.Header.Subject);
            Assert.Equal("application/vnd.wap.multipart.mixed", message.Header.ContentType.MediaType);
            var part = Assert.Single(message.Parts);
            Assert.Equal("text/plain", part.ContentType.MediaType);
            Assert.Equal("hello.txt", part.ContentType.Name);
            Assert.Equal("Hello", Encoding.ASCII.GetString(part.Data));
            // The raw part header bytes are kept as they were read.
            Assert.Equal(head.ToArray(), part.Header);
        }
    }
}
