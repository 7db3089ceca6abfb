using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using Solsanex.MMS.Logging;
using Solsanex.MMS.MM7;
using App.Http.Context;
using HttpDump;
using Licensing;
using MimeDecoding;
using MimeParsing;
using MmsCodec;
using StreamWriting;

namespace Solsanex.MMS
{
    /// <summary>
    /// Receives MM7 requests over HTTP and answers them through Events: submit requests in MMSC
    /// mode; deliver requests, delivery reports and read-reply reports in VASP mode. The listener
    /// prefix (address and port) comes from the caller.
    /// </summary>
    public class MM7Server : IDisposable
    {
        public ILog Logger;

        public MM7ServerMode ServerMode { get; }

        /// <summary>
        /// Sent in the Server header of every response and used as the authentication realm.
        /// </summary>
        public string ServerName { get; set; }

        public MM7ServerEvents Events { get; set; }

        /// <summary>
        /// With None every request is taken; with Basic or Digest the user's secret comes from
        /// Events.Authentication.
        /// </summary>
        public AuthenticationSchemes AuthScheme { get; set; }

        readonly HttpListener _listener;

        public MM7Server(string listenerPrefix, MM7ServerMode mode)
        {
            Logger = LogManager.GetLogger(GetType().Name);
            ServerMode = mode;
            ServerName = GetType().Assembly.GetName().Name + "/" + GetType().Assembly.GetName().Version;
            Events = new MM7ServerEvents();
            AuthScheme = AuthenticationSchemes.None;
            _listener = new HttpListener();
            _listener.Prefixes.Add(listenerPrefix);

            LicenseGuard.LogLicenseStatus(Logger, this);

            if (!LicenseGuard.HasValidLicense())
                LicenseGuard.StartAsyncCheck();
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            _listener.Stop();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext listenerContext;
                try
                {
                    listenerContext = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (ObjectDisposedException)
                {
                    // Dispose without Stop leaves Mono's listener saying it listens.
                    return;
                }
                catch (Exception)
                {
                    // Stop ends the wait with an exception; anything else waits again.
                    if (!_listener.IsListening)
                        return;
                    continue;
                }

                var ignored = Task.Run(() => ProcessRequest(listenerContext));
            }
        }

        async Task ProcessRequest(HttpListenerContext listenerContext)
        {
            var context = new HttpContextAdapter(this, listenerContext);
            GenericRequest req = null;
            GenericResponse resp;

            try
            {
                if (!LicenseGuard.HasValidLicense())
                    await LicenseGuard.Provider.ThrottleAsync();

                if (!await Authenticate(context).ConfigureAwait(false))
                {
                    Logger.Warn("Authentication failed for " + context.Request.UserHostAddress);
                    context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                    context.Response.AddHeader("WWW-Authenticate", Challenge());
                    context.Response.Close();
                    return;
                }

                // ContentLength may be -1, so the body is read to its end.
                var body = new MemoryStream();
                await context.Request.InputStream.CopyToAsync(body).ConfigureAwait(false);
                var data = body.ToArray();

                HttpTraceWriter.LogIncomingRequest(Logger, context.Request, data);

                var message = new MimeMessageCodec();
                message.SetContentHeader(new ContentTypeHeader(context.Request.ContentType));
                var offset = 0;
                MimeParser.WriteContentByType(message, data, ref offset);

                using (var rdr = new MM7XmlReader(message.OpenBodyStream()))
                {
                    req = rdr.ReadMessage() as GenericRequest;
                }

                resp = await Dispatch(context, req, message).ConfigureAwait(false);
            }
            catch (MM7Exception ex)
            {
                resp = ErrorResponse(req, ex.Status);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "ProcessRequest " + ex.Message);
                resp = ErrorResponse(req, ResponseStatus.ServerError(ex.Message));
            }

            try
            {
                await WriteResponse(context, resp).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "WriteResponse " + ex.Message);
            }
        }

        /// <summary>
        /// Hands the request to its event; a request of the other mode's events is answered by
        /// their default handlers, and an unknown or missing one is an unsupported operation.
        /// </summary>
        internal async Task<GenericResponse> Dispatch(IHttpContext context, GenericRequest req, MimeMessageCodec message)
        {
            if (req is SubmitRequest)
                return await Events.SubmitRequest(new SubmitReqEventArgs(this, context, (SubmitRequest)req,
                    MimeMessageCodec.ParseMm7Request(message))).ConfigureAwait(false);

            if (req is DeliverRequest)
                return await Events.DeliverRequest(new DeliverReqEventArgs(this, context)
                {
                    Request = (DeliverRequest)req,
                    Message = MimeMessageCodec.ParseMm7Request(message)
                }).ConfigureAwait(false);

            if (req is DeliveryReportRequest)
                return await Events.DeliveryReport(new DeliveryReportRequestEventArgs(this, context, (DeliveryReportRequest)req)).ConfigureAwait(false);

            if (req is ReadReplyReportRequest)
                return await Events.ReadReplyReport(new ReadReplyReportRequestEventArgs(this, context, (ReadReplyReportRequest)req)).ConfigureAwait(false);

            throw new MM7Exception(ResponseStatus.UnsupportedOperation(req == null ? null : req.GetType().Name));
        }

        /// <summary>
        /// An MMSC answers errors as RS errors, a VASP as VASP errors; both go out as a SOAP fault.
        /// </summary>
        internal GenericResponse ErrorResponse(GenericRequest req, ResponseStatus status)
        {
            if (ServerMode == MM7ServerMode.MMSC)
                return req == null ? new RSErrorResponse { Status = status } : new RSErrorResponse(req, status);

            return req == null ? new VASPErrorResponse { Status = status } : new VASPErrorResponse(req, status);
        }

        async Task WriteResponse(HttpContextAdapter context, GenericResponse resp)
        {
            var body = new MemoryStream();
            var writer = new MM7XmlWriter(new GuardedStreamWriter(body, new UTF8Encoding(false)), resp.MM7Version);
            writer.WriteResponse(resp);
            writer.Flush();
            var data = body.ToArray();

            // The client reads the fault of an error from a 500 reply.
            context.Response.StatusCode = resp is GenericErrorResponse ? 500 : 200;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength = data.Length;
            await context.Response.OutputStream.WriteAsync(data, 0, data.Length).ConfigureAwait(false);

            HttpTraceWriter.LogServerResponse(Logger, data, context);

            context.Response.Close();
        }

        string Challenge()
        {
            if (AuthScheme == AuthenticationSchemes.Basic)
                return "Basic realm=\"" + ServerName + "\"";

            return "Digest realm=\"" + ServerName + "\", nonce=\"" + Guid.NewGuid().ToString("N") + "\", qop=\"auth\", algorithm=MD5";
        }

        /// <summary>
        /// Checks the Authorization header against the secret that Events.Authentication gives for
        /// its user, and sets the context's user when they match.
        /// </summary>
        async Task<bool> Authenticate(IHttpContext context)
        {
            if (AuthScheme == AuthenticationSchemes.None)
                return true;

            var header = context.Request.Headers["Authorization"];
            if (header == null)
                return false;

            var pos = header.IndexOf(' ');
            if (pos < 0)
                return false;

            var scheme = header.Substring(0, pos);
            var parameters = header.Substring(pos + 1);
            string user, password = null;
            Dictionary<string, string> digest = null;

            if (AuthScheme == AuthenticationSchemes.Basic && scheme == "Basic")
            {
                string credentials;
                try
                {
                    credentials = Encoding.UTF8.GetString(Convert.FromBase64String(parameters.Trim()));
                }
                catch (FormatException)
                {
                    return false;
                }
                var colon = credentials.IndexOf(':');
                if (colon < 0)
                    return false;
                user = credentials.Substring(0, colon);
                password = credentials.Substring(colon + 1);
            }
            else if (AuthScheme == AuthenticationSchemes.Digest && scheme == "Digest")
            {
                digest = new Dictionary<string, string>();
                foreach (var item in parameters.Split(','))
                {
                    var eq = item.IndexOf('=');
                    if (eq > 0)
                        digest[item.Substring(0, eq).Trim()] = item.Substring(eq + 1).Trim().Trim('"');
                }
                if (!digest.TryGetValue("username", out user))
                    return false;
            }
            else
            {
                return false;
            }

            var secret = await Events.Authentication(new AuthenticationEventArgs(user)).ConfigureAwait(false);
            if (secret == null)
                return false;

            var valid = digest == null ? password == secret : DigestMatches(digest, secret, context.Request.Method);
            if (valid)
                context.User = new GenericPrincipal(new GenericIdentity(user, scheme), null);

            return valid;
        }

        /// <summary>
        /// RFC 7616 with MD5: the response must be the one made from the user's secret, the realm,
        /// the nonce and the request's method and URI.
        /// </summary>
        static bool DigestMatches(Dictionary<string, string> digest, string secret, string method)
        {
            string realm, nonce, uri, response, qop, nc, cnonce;
            digest.TryGetValue("realm", out realm);
            digest.TryGetValue("nonce", out nonce);
            digest.TryGetValue("uri", out uri);
            digest.TryGetValue("response", out response);
            digest.TryGetValue("qop", out qop);
            digest.TryGetValue("nc", out nc);
            digest.TryGetValue("cnonce", out cnonce);

            return Reports.Report.Response(digest["username"], realm, secret, method, uri, nonce, nc, cnonce, qop) == response;
        }
    }
}
