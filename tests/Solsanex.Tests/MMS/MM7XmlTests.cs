using System.IO;
using System.Linq;
using System.Text;
using Solsanex.MMS;
using Solsanex.MMS.MM7;
using Xunit;

namespace Solsanex.Tests.MMS
{
    public class MM7XmlTests
    {
        private static GenericMessage RoundTrip(GenericResponse response)
        {
            var body = new MemoryStream();
            // UTF8Encoding(false) writes no byte order mark before the XML.
            var writer = new MM7XmlWriter(new StreamWriter(body, new UTF8Encoding(false)), "6.8.0");
            writer.WriteResponse(response);
            // Flush first, or the text still sits in the StreamWriter's buffer and not in the
            // stream.
            writer.Flush();
            using (var reader = new MM7XmlReader(new MemoryStream(body.ToArray())))
                return reader.ReadMessage();
        }

        private static GenericMessage Read(string body)
        {
            // The element under test is wrapped in the two outer elements the reader expects, e.g.
            // "<e><s2144>…</s2144></e>".
            using (var reader = new MM7XmlReader(new MemoryStream(Encoding.UTF8.GetBytes("<e><s2144>" + body + "</s2144></e>"))))
                return reader.ReadMessage();
        }

        [Fact]
        public void SubmitResponseIsReadBackWithItsIdAndStatus()
        {
            var read = Assert.IsType<SubmitResponse>(RoundTrip(new SubmitResponse { TransactionID = "t-1", MessageID = "m-42" }));
            Assert.Equal("t-1", read.TransactionID);
            Assert.Equal("m-42", read.MessageID);
            // A response built without a status reads back with 1000.
            Assert.Equal(1000, read.Status.StatusCode);
        }

        [Fact]
        public void RSErrorIsReadBackFromTheSoapFault()
        {
            var read = Assert.IsType<RSErrorResponse>(RoundTrip(new RSErrorResponse("6.8.0", "t-2", 4003, "no such operation")));
            Assert.Equal("t-2", read.TransactionID);
            Assert.Equal(4003, read.Status.StatusCode);
            Assert.Equal("no such operation", read.Status.Details);
        }

        [Fact]
        public void SelfClosingElementsKeepTheFieldAfterThem()
        {
            // An empty element must not swallow the element after it, so the following field is
            // still read.
            var deliver = Assert.IsType<DeliverRequest>(Read("<s2214><s2506/><s2750>High</s2750></s2214>"));
            Assert.Equal(Priorities.High, deliver.Priority);
            // Of the two repeated elements, the empty one adds nothing and only the 2 is kept.
            var submit = Assert.IsType<SubmitRequest>(Read("<s2192><s3042><s3170/><s3170>2</s3170></s3042><s2770>Hi</s2770></s2192>"));
            Assert.Equal(new[] { 2 }, submit.DeliveryCondition);
            Assert.Equal("Hi", submit.Subject);
            submit = Assert.IsType<SubmitRequest>(Read("<s2192><s3204/><s2788><s3178><s3308>111</s3308></s3178></s2788><s3042/><s2770>Hi</s2770></s2192>"));
            Assert.Equal("111", Assert.Single(submit.Recipients.To.Cast<Address>()).Number);
            Assert.Equal("Hi", submit.Subject);
            var report = Assert.IsType<DeliveryReportRequest>(Read("<s2262><s2468/><s2490><s3308>111</s3308></s2490></s2262>"));
            Assert.Equal("111", report.Sender?.Number);
        }

        [Fact]
        public void DisplayOnlyIsWrittenAsXmlBoolean()
        {
            var request = new SubmitRequest();
            request.Recipients.To.Add(new Address { Number = "111", DisplayOnly = true });
            var body = new MemoryStream();
            new MM7XmlWriter(new StreamWriter(body, new UTF8Encoding(false)), "6.8.0").WriteRequest(request);
            // The boolean is written as "true", the XML Schema form, not .NET's "True".
            Assert.Contains("s6310=\"true\"", Encoding.UTF8.GetString(body.ToArray()));
        }
    }
}
