using System;
using System.Text;
using Solsanex.SMPP.Encodings;
using Xunit;

namespace Solsanex.Tests.SMPP
{
    public class EncodingTests
    {
        [Fact]
        public void Gsm7BitUnpackedAndPackedRoundTrip()
        {
            var unpacked = new GSMEncoding();
            Assert.Equal(new byte[] { 0x00, 0x01, 0x1B, 0x28, 0x41, 0x1B, 0x65, 0x1B, 0x29 }, unpacked.GetBytes("@£{A€}"));
            Assert.Equal("@£{A€}", unpacked.GetString(unpacked.GetBytes("@£{A€}")));

            var packed = new GSMPackedEncoding(unpacked);
            Assert.Equal(new byte[] { 0xE8, 0x32, 0x9B, 0xFD, 0x46, 0x97, 0xD9, 0xEC, 0x37 }, packed.GetBytes("hellohello"));
            Assert.Equal(7, packed.GetByteCount("1234567"));
            foreach (var text in new[] { "hellohello", "1234567", "12345678", "Price: 5€ [ok]" })
                Assert.Equal(text, packed.GetString(packed.GetBytes(text)));

            // fill bits after a user data header: shifted in, taken off again
            byte[] body = packed.GetBytes("hello");
            byte[] shifted = (byte[])body.Clone();
            GSMPackedEncoding.brp(1, new ArraySegment<byte>(shifted));
            Assert.Equal(body[0] << 1 & 0xFF, shifted[0]);
            Assert.Equal("hello", packed.GetString(GSMPackedEncoding.GetByteArray(1, shifted)));
        }

        [Fact]
        public void NationalSingleAndLockingShift()
        {
            var basic = new BasicCharsetMap();
            var turkish = new TurkishCharsetMap();
            var locking = new GSMEncoding(turkish.CharacterSet, basic.ExtensionSet);
            Assert.Equal(new byte[] { 0x1D, 0x07, 0x40 }, locking.GetBytes("şıİ"));
            Assert.Equal("şıİ", locking.GetString(new byte[] { 0x1D, 0x07, 0x40 }));

            var single = new GSMEncoding(basic.CharacterSet, turkish.ExtensionSet);
            Assert.Equal(new byte[] { 0x1B, 0x73, 0x1B, 0x69, 0x1B, 0x65 }, single.GetBytes("şı€"));
            Assert.Equal("şı€", single.GetString(single.GetBytes("şı€")));

            var spanish = new SpanishCharsetMap();
            Assert.Equal(basic.CharacterSet, spanish.CharacterSet);
            var spanishPacked = new GSMPackedEncoding(spanish.CharacterSet, spanish.ExtensionSet);
            Assert.Equal("Canción", spanishPacked.GetString(spanishPacked.GetBytes("Canción")));
            // a septet the extension table lacks shows as the main table's character
            Assert.Equal("ÁB", new GSMEncoding(spanish.CharacterSet, spanish.ExtensionSet).GetString(new byte[] { 0x1B, 0x41, 0x1B, 0x42 }));
        }

        [Fact]
        public void CharacterOutsideGsm7BitGoesToTheFallback()
        {
            var gsm = new GSMEncoding();
            Assert.Equal(new byte[] { 0x61, 0x3F }, gsm.GetBytes("a漢"));
            Assert.Equal("a?", gsm.GetString(new byte[] { 0x61, 0x80 }));

            var strict = (Encoding)gsm.Clone();
            strict.EncoderFallback = EncoderFallback.ExceptionFallback;
            Assert.Throws<EncoderFallbackException>(() => strict.GetBytes("a漢"));
        }
    }
}
