using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Reports;
using Solsanex.MMS;
using Solsanex.MMS.MM7;
using Xunit;

namespace Solsanex.Tests.MMS
{
    // Client and server on 127.0.0.1. Every job stops where the MIME code first keys a header
    // (ConfigCache.ToKey: a hidden culture name), so these test the parts before that point.
    public class MM7ServerTests
    {
        internal static IPEndPoint FreeEndPoint()
        {
            // Port 0 lets the OS choose a free port. The listener is stopped so the caller can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var endPoint = (IPEndPoint)listener.LocalEndpoint;
            listener.Stop();
            return endPoint;
        }

        internal static string FreePrefix()
        {
            return "http://127.0.0.1:" + FreeEndPoint().Port + "/mm7/";
        }

        private static MMSMessage Message()
        {
            var message = new MMSMessage();
            message.Header.To = "+123";
            message.Header.TransactionId = "t1";
            message.Header.ContentType = MMSContentType.MultipartRelated;
            message.Parts.Add(new MMSPart(MMSContentType.Text, null, Encoding.ASCII.GetBytes("hi")));
            return message;
        }

        /// <summary>
        /// The keys are the theory's data rows, and each job builds one kind of outgoing request.
        /// </summary>
        private static readonly Dictionary<string, Func<MM7Client, Task>> ClientJobs = new Dictionary<string, Func<MM7Client, Task>>
        {
            { "J1", c => c.Submit(Message()) },
            { "J3", c => c.Deliver(Message()) },
            { "J4", c => c.SendDeliveryReport(c.CreateDeliveryReport()) },
            { "J5", c => c.SendReadReplyReport(c.CreateReadReplyReport()) },
        };

        public static IEnumerable<object[]> ClientJobNames => ClientJobs.Keys.Select(k => new object[] { k });

        [Theory]
        [MemberData(nameof(ClientJobNames))]
        public async Task ClientJobBuildsItsRequestAndStopsAtTheFirstMimeHeader(string job)
        {
            string prefix = FreePrefix();
            int received = 0;
            // Basic auth with a counting callback: a count still at zero shows the client failed
            // before any request reached the server.
            using (var server = new MM7Server(prefix, MM7ServerMode.VASP) { AuthScheme = Solsanex.MMS.AuthenticationSchemes.Basic })
            using (var client = new MM7Client(prefix) { SenderAddress = "1000", VASPID = "vasp", VASID = "vas" })
            {
                server.Events.OnAuthentication = a => { received++; return Task.FromResult("secret"); };
                server.Start();
                // Every job fails at the same place, while composing the MIME message.
                var ex = await Assert.ThrowsAsync<CultureNotFoundException>(() => ClientJobs[job](client));
                Assert.Contains("MimeMessageCodec.ComposeMm7Message", ex.StackTrace);
                Assert.Equal(0, received);
            }
        }

        [Fact]
        public async Task SmilSubmitFindsTheMediaOfANamespacedSmilAndStopsAtItsContentType()
        {
            // A folder unique to this run, so no a.jpg from another run can be found.
            string dir = Path.Combine(Path.GetTempPath(), "smil-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string smil = Path.Combine(dir, "m.smil");
            File.WriteAllText(smil, "<smil xmlns=\"http://www.w3.org/2001/SMIL20/Language\"><body><par><img src=\"a.jpg\"/></par></body></smil>");
            using (var client = new MM7Client(FreePrefix()) { SenderAddress = "1000" })
            {
                // Without a.jpg, the media is resolved next to the SMIL file and named by full
                // path in the error.
                var missing = await Assert.ThrowsAsync<ArgumentException>(() => client.Submit(smil, client.CreateSubmitRequest()));
                Assert.Contains(Path.Combine(dir, "a.jpg"), missing.Message);

                File.WriteAllBytes(Path.Combine(dir, "a.jpg"), new byte[] { 1, 2, 3 });
                // With the file present, the media is found despite the SMIL default namespace,
                // and the run stops at content type detection.
                var ex = await Assert.ThrowsAsync<ArgumentNullException>(() => client.Submit(smil, client.CreateSubmitRequest()));
                Assert.Contains("MMSContentType.CreateFromFile", ex.StackTrace);
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void QueryParameterReadsANameWithoutAValue()
        {
            // A name with no "=" reads as an empty string, not null.
            var url = new Uri("http://127.0.0.1/mm7/?debug&id=7");
            Assert.Equal("", url.QueryParameter("debug"));
            Assert.Equal("7", url.QueryParameter("id"));
        }

        private static async Task<HttpResponseMessage> Post(string prefix, string authorization = null)
        {
            using (var http = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Post, prefix) { Content = new StringContent("<x/>", Encoding.UTF8, "text/xml") };
                // Connection: close gives every request a fresh connection, so no open socket is
                // left behind after the test.
                request.Headers.ConnectionClose = true;
                if (authorization != null)
                    request.Headers.TryAddWithoutValidation("Authorization", authorization);
                var response = await http.SendAsync(request);
                // The body is buffered before the HttpClient is disposed, so the caller can still
                // read it.
                await response.Content.LoadIntoBufferAsync();
                return response;
            }
        }

        [Theory]
        [InlineData(MM7ServerMode.MMSC, typeof(RSErrorResponse))]
        [InlineData(MM7ServerMode.VASP, typeof(VASPErrorResponse))]
        public async Task ServerAnswersAStoppedRequestWithItsModesFault(MM7ServerMode mode, Type errorType)
        {
            string prefix = FreePrefix();
            using (var server = new MM7Server(prefix, mode))
            {
                server.Start();
                var response = await Post(prefix);
                // A body the server cannot process gets HTTP 500 with a SOAP fault of the mode's
                // error type and status code 3000.
                Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                // The Server header carries the server's own ServerName.
                Assert.Equal(server.ServerName, response.Headers.Server.ToString());
                GenericMessage fault;
                using (var reader = new MM7XmlReader(await response.Content.ReadAsStreamAsync()))
                    fault = reader.ReadMessage();
                Assert.IsType(errorType, fault);
                Assert.Equal(3000, ((GenericResponse)fault).Status.StatusCode);
                Assert.Contains("s27254", ((GenericResponse)fault).Status.Details);
            }
        }

        [Fact]
        public async Task RequestsAreAnsweredThroughTheEventsOfTheirMode()
        {
            var report = new DeliveryReportRequest { TransactionID = "t7", MM7Version = "6.8.0" };
            using (var mmsc = new MM7Server(FreePrefix(), MM7ServerMode.MMSC))
            {
                // An MMSC does not take delivery reports: Dispatch throws with status 4003, and
                // ErrorResponse keeps the request's transaction id.
                var ex = await Assert.ThrowsAsync<MM7Exception>(() => mmsc.Dispatch(null, report, null));
                var error = Assert.IsType<RSErrorResponse>(mmsc.ErrorResponse(report, ex.Status));
                Assert.Equal(4003, error.Status.StatusCode);
                Assert.Equal("DeliveryReport not implemented for MMSC", error.Status.Details);
                Assert.Equal("t7", error.TransactionID);

                // A request type with no handler also gets 4003.
                var unknown = await Assert.ThrowsAsync<MM7Exception>(() => mmsc.Dispatch(null, new CancelRequest(), null));
                Assert.Equal(4003, unknown.Status.StatusCode);
            }
            using (var vasp = new MM7Server(FreePrefix(), MM7ServerMode.VASP))
            {
                // In VASP mode the report goes to OnDeliveryReport, and its response is returned
                // as it is.
                vasp.Events.OnDeliveryReport = a => Task.FromResult(new DeliveryReportResponse(a.Request));
                var answer = Assert.IsType<DeliveryReportResponse>(await vasp.Dispatch(null, report, null));
                Assert.Same(report, answer.Request);
            }
        }

        [Fact]
        public async Task BasicAndDigestLetOnlyTheRightSecretIn()
        {
            string prefix = FreePrefix();
            using (var server = new MM7Server(prefix, MM7ServerMode.MMSC) { AuthScheme = Solsanex.MMS.AuthenticationSchemes.Basic })
            {
                // Returns the expected secret for "user" and null for any other user name.
                server.Events.OnAuthentication = a => Task.FromResult(a.UserName == "user" ? "secret" : null);
                server.Start();
                string basic(string secret) => "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("user:" + secret));

                // With no Authorization header the answer is 401 with a Basic challenge.
                var refused = await Post(prefix);
                Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
                Assert.StartsWith("Basic realm=", refused.Headers.WwwAuthenticate.ToString());
                Assert.Equal(HttpStatusCode.Unauthorized, (await Post(prefix, basic("wrong"))).StatusCode);
                // A value that is not base64 is refused with 401, not with an error.
                Assert.Equal(HttpStatusCode.Unauthorized, (await Post(prefix, "Basic !!notbase64")).StatusCode);
                // Let in, the request goes on to its body and stops there (see above).
                Assert.Equal(HttpStatusCode.InternalServerError, (await Post(prefix, basic("secret"))).StatusCode);

                // The scheme can change while the server runs. A Basic header is then answered
                // with a Digest challenge.
                server.AuthScheme = Solsanex.MMS.AuthenticationSchemes.Digest;
                var challenge = (await Post(prefix, basic("secret"))).Headers.WwwAuthenticate.ToString();
                Assert.StartsWith("Digest ", challenge);
                string param(string name) => Regex.Match(challenge, name + "=\"([^\"]*)\"").Groups[1].Value;
                // The response is rebuilt from the realm and nonce the server sent, and opaque is
                // left out.
                var ticket = new LicensingTests.Challenge("POST", param("realm"), param("nonce"), null);
                string digest(string secret) => "Digest " + new Report(ticket, new Uri(prefix), "user", secret).Normalize().GetEncodedValue();
                Assert.Equal(HttpStatusCode.Unauthorized, (await Post(prefix, digest("wrong"))).StatusCode);
                Assert.Equal(HttpStatusCode.InternalServerError, (await Post(prefix, digest("secret"))).StatusCode);
            }
        }
    }
}
