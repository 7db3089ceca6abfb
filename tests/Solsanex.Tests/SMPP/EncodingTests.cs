using System;
using System.Linq;
using System.Text;
using Solsanex.SMPP;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Encodings;
using Solsanex.SMPP.PDU;
using Xunit;

namespace Solsanex.Tests.SMPP
{
    public class EncodingTests
    {
        [Fact]
        public void Gsm7BitUnpackedAndPackedRoundTrip()
        {
            var unpacked = new GSMEncoding();
            // Unpacked keeps one byte per septet; an extension character takes an escape byte plus
            // its code, so six characters give nine bytes.
            Assert.Equal(new byte[] { 0x00, 0x01, 0x1B, 0x28, 0x41, 0x1B, 0x65, 0x1B, 0x29 }, unpacked.GetBytes("@£{A€}"));
            Assert.Equal("@£{A€}", unpacked.GetString(unpacked.GetBytes("@£{A€}")));

            var packed = new GSMPackedEncoding(unpacked);
            // Ten septets are 70 bits, which pack into nine bytes.
            Assert.Equal(new byte[] { 0xE8, 0x32, 0x9B, 0xFD, 0x46, 0x97, 0xD9, 0xEC, 0x37 }, packed.GetBytes("hellohello"));
            // Seven septets are 49 bits, so seven bytes. The round trip below checks that the
            // seven spare bits are not read as an eighth character.
            Assert.Equal(7, packed.GetByteCount("1234567"));
            foreach (var text in new[] { "hellohello", "1234567", "12345678", "Price: 5€ [ok]" })
                Assert.Equal(text, packed.GetString(packed.GetBytes(text)));

            // fill bits after a user data header: shifted in, taken off again
            byte[] body = packed.GetBytes("hello");
            byte[] shifted = (byte[])body.Clone();
            GSMPackedEncoding.brp(1, new ArraySegment<byte>(shifted));
            // One fill bit moves the first byte left by one, and the mask drops its top bit.
            Assert.Equal(body[0] << 1 & 0xFF, shifted[0]);
            Assert.Equal("hello", packed.GetString(GSMPackedEncoding.GetByteArray(1, shifted)));
        }

        [Fact]
        public void NationalSingleAndLockingShift()
        {
            var mapper = new EncodingMapper();
            SubmitSm locking = SMS.ForSubmit().From("1").To("2").Text("şıİ").NationalLanguageLockingShift(NationalLanguage.Turkish).Create(mapper).Single();
            // Under a locking shift each Turkish letter takes one byte, with no escape.
            Assert.Equal(new byte[] { 0x1D, 0x07, 0x40 }, locking.UserData.ShortMessage);
            // StartsWith, because the writer may append a suffix to an unsplit message.
            Assert.StartsWith("şıİ", locking.Serialize(mapper).Deserialize<SubmitSm>(mapper).GetMessageText(mapper));

            SubmitSm single = SMS.ForSubmit().From("1").To("2").Text("Canción €").NationalLanguageSingleShift(NationalLanguage.Spanish).Create(mapper).Single();
            // Under a single shift, ó and € each take an escape plus a code, so nine characters
            // give eleven bytes.
            Assert.Equal(new byte[] { 0x43, 0x61, 0x6E, 0x63, 0x69, 0x1B, 0x6F, 0x6E, 0x20, 0x1B, 0x65 }, single.UserData.ShortMessage);
            Assert.Equal("Canción €", single.GetMessageText(mapper));

            // Spanish has no locking shift table: the default alphabet; a septet that an extension
            // table lacks shows as the main table's character
            Assert.Equal(new BasicCharsetMap().CharacterSet, new SpanishCharsetMap().CharacterSet);
            var turkishSingle = new GSMEncoding(new BasicCharsetMap().CharacterSet, new TurkishCharsetMap().ExtensionSet);
            Assert.Equal("şB", turkishSingle.GetString(new byte[] { 0x1B, 0x73, 0x1B, 0x42 }));
        }

        [Fact]
        public void CharacterOutsideGsm7BitGoesToTheFallback()
        {
            var mapper = new EncodingMapper();
            Encoding gsm = mapper.GetMappedEncoding(DataCodings.Default);
            Assert.False(gsm.CanBeEncoded("a漢"));
            Assert.True(gsm.CanBeEncoded("a€"));
            // An unencodable character becomes one fallback byte instead of throwing.
            Assert.Equal(new byte[] { 0x61, 0x3F }, mapper.GetMessageBytes("a漢", DataCodings.Default));
            Assert.False(gsm.CanBeDecoded(new byte[] { 0x61, 0x80 }));
            // 0x80 lies outside the seven-bit range, so it decodes as the fallback character.
            Assert.Equal("a?", mapper.GetMessageText(new byte[] { 0x61, 0x80 }, DataCodings.Default));
        }
    }
}
