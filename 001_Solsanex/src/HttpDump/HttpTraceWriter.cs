/*
 * Formats HTTP traffic as plain-text dumps and writes them to a Solsanex.MMS log at trace level.
 * Each routine builds the dump in a MemoryStream through a StreamWriter, usually as a start line,
 * header lines, a blank line and the body as text. It then flushes and hands the stream's bytes,
 * with a prefix message, to LogExtension.Trace. Separate routines cover HttpClient requests and
 * responses, HttpListener requests and responses, and the IHttpRequest and IHttpContext
 * interfaces, and LogRequestWithBody reads a request body itself before delegating to
 * LogIncomingRequest. Only the two HttpClient routines check that verbose logging is enabled.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;

using Solsanex.MMS;
using Solsanex.MMS.Logging;

namespace HttpDump
{
    internal abstract partial class HttpTraceWriter
    {

        /// <summary>
        /// Dumps an outgoing HttpRequestMessage with the body passed separately as a string; the
        /// message's own content is never read, only its headers.
        /// </summary>
        internal static void LogOutgoingRequest(object log, object request, object body)
        {
            // Returns before allocating any buffer, so the formatting cost is paid only when
            // verbose logging is enabled.
            if (!IsLogLevelEnabled(log, LogLevel.Verbose))
            {
                return;
            }
            using (var ms = new MemoryStream())
            {
                using (var sw = new StreamWriter(ms))
                {
                    // The start line holds the method, a table separator, the URI's absolute path
                    // (no host or query), more table text and the HTTP version; a null RequestUri
                    // throws here.
                    WriteLineTo(sw, string.Concat(GetRequestMethod(request)?.ToString(), Resources3.StringTable.cvp(1284), (string)GetAbsolutePath(GetRequestUri(request)), (string)GetText(28336), GetRequestVersion(request)?.ToString()));
                    // HttpClient keeps request headers and content headers in separate
                    // collections, so both must be walked to show everything; Content-Type, for
                    // example, lives only on the content headers.
                    foreach (var h in (System.Net.Http.Headers.HttpHeaders)GetRequestHeaders(request))
                    {
                        // A header can carry several values, which are joined with one table
                        // separator into a single line after the key and another table text.
                        WriteLineTo(sw, string.Concat(h.Key, (string)GetText(27134), string.Join((string)GetText(28352), h.Value)));
                    }
                    // Content is null for a request without a body, and asking it for headers
                    // would then throw.
                    if (((System.Net.Http.HttpRequestMessage)request).Content != null)
                    {
                        foreach (var h in (System.Net.Http.Headers.HttpHeaders)GetContentHeaders(GetRequestContent(request)))
                        {
                            WriteLineTo(sw, Concatenate(h.Key, GetText(27134), string.Join((string)GetText(28352), h.Value)));
                        }
                    }
                    WriteBlankLine(sw);
                    // The body is cast to string; a null body writes an empty line.
                    sw.WriteLine((string)body);
                    // Pushes the writer's buffered characters into ms, because the writer is still
                    // open when ToArray runs on the next line and the buffered text would
                    // otherwise be missing.
                    FlushWriter(sw);
                    LogExtension.Trace((ILog)log, (string)GetText(28360), (byte[])ToByteArray(ms));
                }
            }
        }

        /// <summary>
        /// Dumps a request seen through IHttpRequest with the body given as raw bytes; unlike the
        /// HttpClient variants it has no verbosity check of its own.
        /// </summary>
        internal static void LogIncomingRequest(object log, object request, object body)
        {
            using (var stream = new MemoryStream())
            {
                using (var sw = new StreamWriter(stream))
                {
                    // The start line has the method and the full Url rather than only the path,
                    // and no protocol version.
                    sw.WriteLine(Concatenate(GetHttpMethod(request), GetText(1284), ((IHttpRequest) request).Url?.ToString()));

                    // Header names come from AllKeys and each value is fetched by name, so a
                    // header with several values appears once with its values comma-joined.
                    var keys = (string[])GetAllKeys(GetHttpHeaders(request));
                    foreach (var name in keys)
                    {
                        sw.WriteLine(Concatenate(name, Resources3.StringTable.cvp(28398), GetHeaderValue(((IHttpRequest) request).Headers, name)));
                    }

                    sw.WriteLine();

                    // body must be a byte array, possibly empty; a null body throws
                    // ArgumentNullException here.
                    string content = (string)DecodeBytes(System.Text.Encoding.Default, body);

                    sw.WriteLine(content);

                    sw.Flush();
                }
                // Runs after the writer's using block has disposed the writer and closed the
                // stream, and ToArray still returns the written bytes; the message is a table
                // prefix plus the client's UserHostAddress.
                TraceBytes(log, ConcatStrings(GetText(28408), GetUserHostAddress(request)), ToByteArray(stream));
            }
        }
        /// <summary>
        /// Buffers the request body from InputStream up to ContentLength and passes it to
        /// LogIncomingRequest, which leaves the input stream read up to that point.
        /// </summary>
        internal static void LogRequestWithBody(object log, object request)
        {
            long remaining = ((IHttpRequest)request).ContentLength;
            using (var buffered = new MemoryStream())
            {
                byte[] chunk = new byte[4096];
                // Reads in chunks until ContentLength bytes have been taken; for ContentLength
                // 10000 the reads ask for 4096, 4096 and 1808 bytes. A zero or negative
                // ContentLength skips the loop and an empty body is logged.
                while (remaining > 0)
                {
                    // Math.Min caps each read at both the chunk size and the bytes still due, and
                    // the int cast stays in range because the result is at most 4096.
                    int read = ReadStream(((IHttpRequest)request).InputStream, chunk, 0, (int)Math.Min(chunk.Length, remaining));
                    // A read of zero means the stream ended before ContentLength was reached, so
                    // the loop stops and the shorter body is logged as it is.
                    if (read <= 0)
                    {
                        break;
                    }
                    buffered.Write(chunk, 0, read);
                    remaining -= read;
                }
                LogIncomingRequest(log, request, buffered.ToArray());
            }
        }

        /// <summary>
        /// Uses the LogIncomingRequest layout for an HttpListenerRequest: the method and RawUrl on
        /// the first line, then the headers, then the body decoded with Encoding.Default.
        /// </summary>
        internal static void LogListenerRequest(object log, object request, object body)
        {
            using (var ms = new MemoryStream())
            {
                using (var sw = new StreamWriter(ms))
                {
                    sw.WriteLine(Concatenate(GetListenerMethod(request), GetText(1284), GetRawUrl(request)));
                    string[] keys = (string[])GetAllKeys(GetListenerHeaders(request));
                    for (int i = 0; i < keys.Length; i++)
                    {
                        string name = keys[i];
                        sw.WriteLine(Concatenate(name, Resources3.StringTable.cvp(28398), GetHeaderValue(((System.Net.HttpListenerRequest)request).Headers, name)));
                    }
                    sw.WriteLine();
                    string content = (string)DecodeBytes(System.Text.Encoding.Default, body);
                    sw.WriteLine(content);
                    sw.Flush();
                }
                // The prefix is followed by the remote endpoint's text (address and port); a null
                // endpoint leaves only the prefix.
                TraceBytes(log, ConcatStrings(GetText(28408), ((System.Net.HttpListenerRequest)request).RemoteEndPoint?.ToString()), ToByteArray(ms));
            }
        }

        /// <summary>
        /// Dumps an HttpListenerResponse; request serves only to name the remote endpoint in the
        /// log message.
        /// </summary>
        internal static void LogListenerResponse(object log, object body, object response, object request)
        {
            using (var ms = new MemoryStream())
            {
                using (var sw = new StreamWriter(ms))
                {
                    // The status line joins a table text, ProtocolVersion, the numeric status code
                    // and StatusDescription with table separators; string + calls ToString on the
                    // Version and int operands.
                    sw.WriteLine(Resources3.StringTable.cvp(28452) + GetResponseProtocolVersion(response) + Resources3.StringTable.cvp(1284) + GetResponseStatusCode(response) + Resources3.StringTable.cvp(1284) + ((System.Net.HttpListenerResponse)response).StatusDescription);
                    string[] keys = (string[])GetAllKeys(((System.Net.HttpListenerResponse)response).Headers);
                    for (int j = 0; j < keys.Length; j++)
                    {
                        string name = keys[j];
                        sw.WriteLine(Concatenate(name, Resources3.StringTable.cvp(28398), GetHeaderValue(GetResponseHeaders(response), name)));
                    }
                    sw.WriteLine();
                    // The body bytes are decoded with Encoding.Default, as in the other byte-body
                    // routines, and a null body throws here.
                    string content = ((System.Text.Encoding)GetDefaultEncoding()).GetString((byte[])body);
                    sw.WriteLine(content);
                    sw.Flush();
                }
                LogExtension.Trace((ILog)log, (string)ConcatStrings(Resources3.StringTable.cvp(28466), GetRemoteEndPoint(request)?.ToString()), (byte[])ToByteArray(ms));
            }
        }

        /// <summary>
        /// Dumps a response reached through IHttpContext, writing only the status code and the
        /// content type (no header list) before the body.
        /// </summary>
        internal static void LogServerResponse(object log, object body, object context)
        {
            using (var ms = new MemoryStream())
            {
                using (var sw = new StreamWriter(ms))
                {
                    // The as cast yields null when Response is not an IHttpResponse, and the
                    // accessor calls on the next lines would then throw NullReferenceException.
                    var response = GetHttpResponse(context) as Solsanex.MMS.IHttpResponse;

                    sw.WriteLine(ConcatStrings(GetText(28508), GetHttpStatusCode(response).ToString()));
                    sw.WriteLine(ConcatStrings(GetText(28530), GetContentType(response)));
                    sw.WriteLine();
                    string content = (string)DecodeBytes(System.Text.Encoding.Default, body);
                    sw.WriteLine(content);
                    sw.Flush();
                }
                // Uses the same message prefix as LogListenerResponse, followed by the
                // UserHostAddress of the context's request.
                LogExtension.Trace((ILog)log, (string)ConcatStrings(Resources3.StringTable.cvp(28466), GetUserHostAddress(GetHttpRequest(context))), ms.ToArray());
            }
        }

        /// <summary>
        /// Dumps an HttpResponseMessage with the body bytes passed separately, and returns early
        /// when verbose logging is off or response is null.
        /// </summary>
        internal static void LogClientResponse(object log, object response, object body)
        {
            if (!IsLogLevelEnabled(log, LogLevel.Verbose))
            {
                return;
            }
            if (response == null)
            {
                return;
            }
            using (var ms = new MemoryStream())
            {
                using (var writer = new StreamWriter(ms))
                {
                    // The table text serves as a composite format string with three arguments: the
                    // version, the status code as an invariant-culture integer (404 rather than
                    // NotFound) and the reason phrase.
                    writer.WriteLine((string)GetText(28562), GetClientResponseVersion(response), ((int) GetClientStatusCode(response)).ToString(CultureInfo.InvariantCulture), GetReasonPhrase(response));
                    foreach (var h in (System.Net.Http.Headers.HttpHeaders)GetClientResponseHeaders(response))
                        writer.WriteLine(h.Key + GetText(27134) + String.Join((string)GetText(28352), h.Value));
                    // Content headers are walked only when content exists, as in the request dump.
                    if (GetClientResponseContent(response) != null)
                    {
                        foreach (var h in (System.Net.Http.Headers.HttpHeaders)GetContentHeaders(((System.Net.Http.HttpResponseMessage) response).Content))
                            writer.WriteLine(h.Key + GetText(27134) + String.Join((string)GetText(28352), h.Value));
                    }
                    // A null body leaves out both the blank separator line and the body, so the
                    // dump ends after the headers.
                    if (body != null)
                    {
                        writer.WriteLine();
                        writer.WriteLine(DecodeBytes(GetDefaultEncoding(), body));
                    }

                    writer.Flush();
                }

                TraceBytes(log, GetText(28598), ToByteArray(ms));
            }
        }
    }
}
