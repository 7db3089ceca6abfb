using System.Text;
using Xunit;

namespace Solsanex.Tests.MMS
{
    // MIME coding and parsing stop at the first header key (ConfigCache.ToKey: a hidden culture name),
    // so these test the parts they rest on before that point.
    public class MimeTests
    {
        [Fact]
        public void MultipartBodyIsCutAtItsBoundaryLinesAndBinaryPartsSurviveBase64()
        {
            byte[] data = Encoding.ASCII.GetBytes("--b1\r\n\r\nfirst\r\n--b1\r\n\r\nsecond\r\n--b1--\r\n");
            var first = Parsing.LineParser.Parse("b1", data, 0);
            Assert.Equal(0, first.Index);
            int from = first.Index + first.Count + 1;
            Assert.Equal(0, MimeDecoding.MimeParser.ReadPart(data, ref from).Count);
            var second = Parsing.LineParser.Parse("b1", data, from + 2);
            Assert.Equal("first", Encoding.ASCII.GetString(data, from + 2, second.Index - from - 2));
            Assert.Equal("b1", second.Text);
            Assert.False(second.IsMatch);

            var codec = new App.Encoding.Base64Codec();
            byte[] binary = { 0, 1, 2, 250, 255, 13, 10 };
            byte[] encoded = codec.Encode(binary);
            Assert.Equal("AAEC+v8NCg==", Encoding.ASCII.GetString(encoded));
            Assert.Equal(binary, codec.Decode(encoded));
        }
    }
}
