/*
 * Sends MM7 SOAP requests to a remote relay as HTTP POSTs and turns the replies into typed
 * response objects. The public Submit, Deliver, SendDeliveryReport and SendReadReplyReport
 * overloads fill a request from the client's properties and the message header.
 * MimeMessageCodec.ComposeMm7Message then combines it with the message, and the result goes to
 * SendRequest. SendRequest builds the POST through GetWebRequest and sends it via the overridable
 * GetWebResponse. After a 401 it retries once, using the challenge stored in _authHeader, then
 * parses the XML reply and throws MM7Exception for error replies. _authHeader is shared state
 * across calls, so once set it is sent on later requests until replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Solsanex.MMS.Logging;
using Solsanex.MMS.MM7;
using Authentication;
using HttpDump;
using Licensing;
using MimeDecoding;
using MimeParsing;
using MmsCodec;
using Reports;
using Tickets;

namespace Solsanex.MMS
{
    /// <summary>
    /// Owns one HttpClient and its handler for its whole lifetime. Timeout and Proxy write straight
    /// through to them, so a change affects every later request, and Dispose releases both.
    /// </summary>
    public class MM7Client : IDisposable
    {
        public string RemoteUrl { get; set; }

        public string MM7Version { get; set; }

        public string AuthId { get; set; }

        public string AuthSecret { get; set; }

        public AuthenticationSchemes AuthScheme { get; set; }

        public string VASPID { get; set; }

        public string VASID { get; set; }

        public string SenderAddress { get; set; }

        /// <summary>
        /// Value is in milliseconds; the getter converts the stored TimeSpan back, so setting
        /// 100000 stores 100 seconds and reads back 100000.
        /// </summary>
        public int Timeout
        {
            get { return Convert.ToInt32(_client.Timeout.TotalMilliseconds); }
            set { _client.Timeout = TimeSpan.FromMilliseconds(value); }
        }

        public string ServiceCode { get; set; }

        public ILog Logger;

        /// <summary>
        /// Source of the Authorization header, kept between requests. It is set by the Basic scheme
        /// in GetWebRequest or by a 401 challenge in SendRequest; null means no Authorization
        /// header is sent.
        /// </summary>
        LicenseBase _authHeader;
        
        readonly HttpClient _client;

        readonly HttpClientHandler _clientHandler;

        /// <summary>
        /// Defaults are MM7 version "6.8.0", no authentication scheme and a 100-second timeout.
        /// Without a valid license a background check starts here, and sends are throttled later in
        /// SendRequest.
        /// </summary>
        public MM7Client(string remoteUrl)
        {
            Logger = LogManager.GetLogger(GetType().Name);
            _clientHandler = new HttpClientHandler();
            _client = new HttpClient(_clientHandler);
            RemoteUrl = remoteUrl;
            MM7Version = "6.8.0";
            AuthScheme = AuthenticationSchemes.None;
            // Must run after _client is created, because the Timeout setter writes into _client.
            Timeout = 100000;

            LicenseGuard.LogLicenseStatus(Logger, this);

            if (!LicenseGuard.HasValidLicense())
                LicenseGuard.StartAsyncCheck();
        }

        public string SoapAction { get; set; }

        public IWebProxy Proxy
        {
            get { return _clientHandler.Proxy; }
            set { _clientHandler.Proxy = value; }
        }

        /// <summary>
        /// The sender is the charged party by default.
        /// </summary>
        public Task<SubmitResponse> Submit(MMSMessage message, CancellationToken token = default(CancellationToken))
        {
            return Submit(message, ChargedParty.Sender, token);
        }


        /// <summary>
        /// Sender identity and service code come from the client's properties; recipients, class,
        /// delivery report flag, subject, priority and transaction id come from the message header.
        /// </summary>
        public Task<SubmitResponse> Submit(MMSMessage message, ChargedParty chargedParty,
            CancellationToken token = default(CancellationToken))
        {

            var req = new SubmitRequest();

            req.MM7Version = MM7Version;

            req.SenderIdentification = new SenderID(VASPID, VASID, SenderAddress);

            // To is always added, while Cc and Bcc are added only when not null.
            req.Recipients.To.Add(message.Header.To);

            if (message.Header.Cc != null) req.Recipients.Cc.Add(message.Header.Cc);

            if (message.Header.Bcc != null) req.Recipients.Bcc.Add(message.Header.Bcc);

            req.ServiceCode = ServiceCode;
            req.MessageClass = message.Header.MessageClass;
            req.DeliveryReport = message.Header.DeliveryReport;
            req.Subject = message.Header.Subject;
            req.Priority = message.Header.Priority;

            req.ChargedParty = chargedParty;

            // The content reference is fixed, so the composed message needs a part with this name
            // for the reference to resolve.
            req.ContentHref = "smil.smil";

            req.TransactionID = message.Header.TransactionId;

            return Submit(message, req, token);
        }
        
        /// <summary>
        /// Returns a partly filled request that callers complete themselves before passing it to a
        /// Submit overload that takes a SubmitRequest.
        /// </summary>
        public SubmitRequest CreateSubmitRequest()
        {
            var req = new SubmitRequest();

            req.MM7Version = MM7Version;

            req.SenderIdentification = new SenderID(VASPID, VASID, SenderAddress);

            req.ServiceCode = ServiceCode;

            return req;
        }

        public async Task<SubmitResponse> Submit(MMSMessage message, SubmitRequest req, CancellationToken token = default(CancellationToken))
        {
            var genericMessage = MimeMessageCodec.ComposeMm7Message(message, req);

            // The direct cast throws InvalidCastException if the relay replies with another
            // response type.
            return (SubmitResponse) await SendRequest(genericMessage, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a multipart/related message from a SMIL file, with the SMIL part as its start. The
        /// src of each media element in smil/body/par is resolved relative to the SMIL file's
        /// directory. A missing SMIL or media file throws ArgumentException before anything is
        /// sent.
        /// </summary>
        public async Task<SubmitResponse> Submit(string smilFilePath, SubmitRequest req, CancellationToken token = default(CancellationToken))
        {
            if(!File.Exists(smilFilePath))
                throw new ArgumentException("SMIL Not found for path " + smilFilePath, "smilFilePath");

            var message = new MMSMessage();

            message.Header.ContentType = MMSContentType.MultipartRelated;

            // Same value as the SMIL part's parameter below, which marks the SMIL part as the root
            // of the multipart/related body.
            message.Header.ContentType.Start = "<smil.smil>";

            message.Header.ContentType.Type2 = "application/smil";

            var smilDir = Path.GetDirectoryName(smilFilePath);

            var smilXml = new XmlDocument();

            // Malformed SMIL throws XmlException here, before any part is built.
            smilXml.Load(smilFilePath);

            // SMIL part
            var smilPart = new MMSPart();

            smilPart.Parameters[Resources3.StringTable.cvp(528)] = "<smil.smil>";

            // This name must match the "smil.smil" reference used as ContentHref by the other
            // Submit overloads.
            smilPart.Parameters[Resources3.StringTable.cvp(552)] = "smil.smil";

            smilPart.ContentType = MMSContentType.Smil;

            smilPart.ContentType.Charset = "UTF-8";

            smilPart.ContentType.Name = smilPart.Parameters[Resources3.StringTable.cvp(552)];

            // The original file bytes are sent, not a re-serialized copy of the loaded XML.
            smilPart.Data = File.ReadAllBytes(smilFilePath);

            message.Parts.Add(smilPart);

            // Matched by local name, so a SMIL default namespace does not hide the elements.
            var partNodes = smilXml.SelectNodes("/*[local-name()='smil']/*[local-name()='body']/*[local-name()='par']/*[@src]");

            if (partNodes != null && partNodes.Count > 0)
            {
                foreach (XmlNode node in partNodes)
                {
                    // The XPath only selects elements with a src attribute, so this lookup always
                    // finds one.
                    var src = node.Attributes["src"].Value;

                    // Relative sources resolve against the SMIL folder: directory "C:\m" and src
                    // "a.jpg" give "C:\m\a.jpg". An absolute src is returned unchanged by
                    // Path.Combine.
                    var partPath = Path.Combine(smilDir, src);

                    if (!File.Exists(partPath))
                        throw new ArgumentException(string.Format("File {0} was not found", partPath));

                    // Create message part
                    var part = new MMSPart();

                    // Only the file name is kept, so "img/a.jpg" becomes "a.jpg". Two sources with
                    // the same file name in different folders yield parts with the same name.
                    part.Parameters[Resources3.StringTable.cvp(552)] = Path.GetFileName(partPath);

                    // Wraps the name in angle brackets, e.g. "a.jpg" becomes "<a.jpg>", the same
                    // form the SMIL part uses.
                    part.Parameters[Resources3.StringTable.cvp(528)] = "<" + part.Parameters[Resources3.StringTable.cvp(552)] + ">";

                    part.ContentType = MMSContentType.CreateFromFile(partPath);

                    part.ContentType.Name = part.Parameters[Resources3.StringTable.cvp(552)];

                    part.Data = File.ReadAllBytes(partPath);

                    message.Parts.Add(part);
                }
            }

            var genericMessage = MimeMessageCodec.ComposeMm7Message(message, req);

            return (SubmitResponse) await SendRequest(genericMessage, token);
        }

        /// <summary>
        /// The relay server ID is the first address the local host resolves to.
        /// </summary>
        public DeliverRequest CreateDeliverRequest()
        {
            var req = new DeliverRequest();

            req.MM7Version = MM7Version;

            req.MMSRelayServerID = GetLocalHostAddress();

            return req;
        }
        
        public async Task<DeliverResponse> Deliver(MMSMessage message, DeliverRequest req, CancellationToken token = default(CancellationToken))
        {
            var genericMessage = MimeMessageCodec.ComposeMm7Message(message, req);

            return (DeliverResponse)await SendRequest(genericMessage, token).ConfigureAwait(false);
        }
        
        public  Task<DeliverResponse> Deliver(MMSMessage message ,CancellationToken token = default(CancellationToken))
        {
            var req = new DeliverRequest
            {
                MM7Version = MM7Version,

                MMSRelayServerID = GetLocalHostAddress(),

            };

            req.Recipients.To.Add(message.Header.To);

            if (message.Header.Cc != null) req.Recipients.Cc.Add(message.Header.Cc);

            if (message.Header.Bcc != null) req.Recipients.Bcc.Add(message.Header.Bcc);


            // Falls back to the client's SenderAddress when the header has no From; either way the
            // address is typed as a number.
            if (message.Header.From != null)
            {
                req.Sender = new Address(AddressTypes.Number, message.Header.From);
            }
            else
            {
                req.Sender = new Address(AddressTypes.Number, SenderAddress);
            }

            req.Subject = message.Header.Subject;
            req.Priority = message.Header.Priority;

            req.ContentHref = "smil.smil";

            req.TransactionID = message.Header.TransactionId;


            return Deliver(message, req, token);
        }

        /// <summary>
        /// Resolves the machine's own host name through DNS and takes the first address, which may
        /// be IPv4 or IPv6 depending on the resolver's order.
        /// </summary>
        private string GetLocalHostAddress()
        {
            var hostName = Dns.GetHostName();
            var ips = Dns.GetHostEntry(hostName).AddressList;
            return ips[0].ToString();
        }

        public DeliveryReportRequest CreateDeliveryReport()
        {
            var req = new DeliveryReportRequest();

            req.MM7Version = MM7Version;

            req.MMSRelayServerID = GetLocalHostAddress();

            return req;
        }
        
        public async Task<DeliveryReportResponse> SendDeliveryReport(DeliveryReportRequest req, CancellationToken token = default(CancellationToken))
        {
            // Reports carry no content parts, so no message is passed to the composer.
            var genericMessage = MimeMessageCodec.ComposeMm7Message(null, req);

            return (DeliveryReportResponse)await SendRequest(genericMessage, token).ConfigureAwait(false);
        }

        
        public ReadReplyReportRequest CreateReadReplyReport()
        {
            var req = new ReadReplyReportRequest();

            req.MM7Version = MM7Version;

            req.MMSRelayServerID = GetLocalHostAddress();

            return req;
        }
        
        public async Task<ReadReplyReportResponse> SendReadReplyReport(ReadReplyReportRequest req, CancellationToken token = default(CancellationToken))
        {

            var genericMessage = MimeMessageCodec.ComposeMm7Message(null, req);

            return (ReadReplyReportResponse) await SendRequest(genericMessage, token).ConfigureAwait(false);
        }


        async Task<GenericResponse> SendRequest(MimeMessageCodec message, CancellationToken token = default(CancellationToken))
        {
            Logger.Info(string.Format("Send {0} message", RemoteUrl));

            GenericResponse result = null;

            try
            {
                // Without a valid license, each send first waits on the provider's throttle before
                // any network work.
                if (!LicenseGuard.HasValidLicense())
                    await LicenseGuard.Provider.ThrottleAsync();

                var url = new Uri(RemoteUrl);

                var request = GetWebRequest(url, message);

                var httpResp = await GetWebResponse(request, token).ConfigureAwait(false);

                // A 401 logs the challenge, stores the derived authorization in _authHeader, and
                // sends a fresh request. The fresh request is needed because HttpClient refuses to
                // send the same HttpRequestMessage twice. The response to the retry is not
                // status-checked here and goes straight to body parsing.
                switch (httpResp.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        HttpTraceWriter.LogClientResponse(Logger, httpResp, null);

                        _authHeader = ParseAuthenticationHeaderValue(httpResp);

                        var authRequest = GetWebRequest(url, message);

                        httpResp = await GetWebResponse(authRequest, token).ConfigureAwait(false);
                        break;
                    // A 500 is let through so that a SOAP fault body can be parsed into an
                    // MM7Exception.
                    case HttpStatusCode.InternalServerError:
                        break;
                    default:
                        // Any other non-success status throws HttpRequestException.
                        httpResp.EnsureSuccessStatusCode();
                        break;
                }

                using (httpResp)
                {
                    var responseMessage = await ReadBody(httpResp, token).ConfigureAwait(false);

                    if (responseMessage != null)
                        result = ParseResponse(responseMessage);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "SendRequest " + ex.Message);
                // Logs, then rethrows with the original stack trace.
                throw;
            }

            return result;
        }

        /// <summary>
        /// Reads only the first WWW-Authenticate challenge; the scheme is the text before the first
        /// space. For "Digest realm=\"r\", nonce=\"n\"", the scheme is "Digest" and parameters is "
        /// realm=\"r\", nonce=\"n\"", leading space included. Basic uses the stored credentials
        /// alone. Digest also uses the parsed parameters, the request method and the URI. Any other
        /// scheme gives null, so the retry is sent without authorization.
        /// </summary>
        LicenseBase ParseAuthenticationHeaderValue(HttpResponseMessage resp)
        {
            IEnumerable<string> challenges;

            if (!resp.Headers.TryGetValues("WWW-Authenticate", out challenges))
                return null;

            var challenge = challenges.First();

            var pos = challenge.IndexOf(" ", StringComparison.Ordinal);

            var scheme = challenge.Substring(0, pos);

            var parameters = challenge.Substring(pos);

            if (scheme == "Basic")
            {
                return new LicenseInfo(AuthId, AuthSecret);
            }

            if (scheme == "Digest")
            {
                return new Report(Ticket.Create(parameters, resp.RequestMessage.Method.Method),
                    resp.RequestMessage.RequestUri, AuthId, AuthSecret);
            }

            return null;
        }

        /// <summary>
        /// Overridable so a subclass can change how requests are sent.
        /// </summary>
        protected virtual Task<HttpResponseMessage> GetWebResponse(HttpRequestMessage request,
            CancellationToken token)
        {
            return _client.SendAsync(request, token);
        }

        HttpRequestMessage GetWebRequest(Uri url, MimeMessageCodec message)
        {
            var request = GetWebRequest(url);
            // The body is the codec's encoded stream, and the Content-Type comes from the codec's
            // own header so the multipart boundary matches.
            request.Content = new StreamContent(message.GetEncodedStream());
            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(message.GetContentHeader().Value);

            HttpTraceWriter.LogOutgoingRequest(Logger, request, message.ToString());

            return request;
        }
        
        protected virtual HttpRequestMessage GetWebRequest(Uri url)
        {

            var request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Headers.Add("MIME-Version", "DrtpSharp/" + GetType().Assembly.GetName().Version);

            // Authentication
            if (!string.IsNullOrEmpty(AuthId) && !string.IsNullOrEmpty(AuthSecret))
            {
                switch (AuthScheme)
                {
                    case AuthenticationSchemes.None:
                    case AuthenticationSchemes.Digest:
                        break;
                    case AuthenticationSchemes.Basic:
                        _authHeader = new LicenseInfo(AuthId, AuthSecret);
                        break;
                    default:
                        throw new AuthenticationException("AuthScheme (" + AuthScheme + ") is not supported");
                }
            }

            if (_authHeader != null)
            {
                // The normalized value replaces the stored one, so later requests start from it.
                _authHeader = _authHeader.Normalize();
                request.Headers.Add("Authorization", _authHeader.GetProductName() + " " + _authHeader.GetEncodedValue());
            }

            if (SoapAction != null)
                request.Headers.Add("SOAPAction", SoapAction);

            return request;
        }

        /// <summary>
        /// An empty body or a null parse result throws MM7Exception with code 3999. An error reply
        /// throws MM7Exception carrying its status, and a parsed type that is not a GenericResponse
        /// fails the cast.
        /// </summary>
        GenericResponse ParseResponse(MimeMessageCodec message)
        {
            GenericResponse responseMessage = null;

            var respStream = message.OpenBodyStream();

            if (respStream == null || respStream.Length == 0)
                throw new MM7Exception(3999, "Remote server returned empty response");

            using (var rdr = new MM7XmlReader(respStream))
            {
                responseMessage = (GenericResponse)rdr.ReadMessage();
            }

            if (responseMessage is GenericErrorResponse)
            {
                throw new MM7Exception(((GenericErrorResponse)responseMessage).Status);
            }

            if (responseMessage == null)
                throw new MM7Exception(3999, "Invalid response from MMSC.");

            return responseMessage;
        }

        /// <summary>
        /// Reads the whole body into memory and logs it. MimeParser then fills the codec starting
        /// at offset 0, guided by the Content-Type header set just before. A null response gives
        /// null, which SendRequest treats as no result.
        /// </summary>
        private async Task<MimeMessageCodec> ReadBody(HttpResponseMessage response, CancellationToken token)
        {
            if (response == null)
                return null;

            var message = new MimeMessageCodec();

            message.SetContentHeader(new ContentTypeHeader(response.Content.Headers.ContentType.ToString()));

            var data = await response.Content.ReadAsByteArrayAsync();

            HttpTraceWriter.LogClientResponse(Logger, response, data);

            var offset = 0;
            MimeParser.WriteContentByType(message, data, ref offset);

            return message;
        }


        void CopyStream(Stream iStream, Stream oStream)
        {
            var buffer = new byte[4096];

            int count;

            // Copies in 4096-byte chunks until Read returns 0 at end of stream.
            while ((count = iStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                oStream.Write(buffer, 0, count);
            }
        }

        /// <summary>
        /// Disposes the client before the handler it wraps.
        /// </summary>
        public void Dispose()
        {
            if(_client != null)
                _client.Dispose();

            if(_clientHandler != null)
                _clientHandler.Dispose();
        }
    }
}
