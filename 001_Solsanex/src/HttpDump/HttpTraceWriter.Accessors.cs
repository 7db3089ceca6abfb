/*
 * Gives the trace routines one small static wrapper for each library member they use. Each call
 * site passes plain object references, and the wrapper does the cast plus the single property
 * read, method call or string join. A value of the wrong runtime type throws InvalidCastException
 * inside the wrapper rather than at the caller. Every wrapper is marked NoInlining, so each stays
 * a separate method call on the call stack. The wrappers keep no state, and the types they cast to
 * cover HttpClient messages, HttpListener objects and the Solsanex.MMS request, response and
 * context interfaces.
 */
using System;
using System.Collections.Concurrent;

using Solsanex.MMS.Logging;

using System.Runtime.CompilerServices;

namespace HttpDump
{
    internal abstract partial class HttpTraceWriter
    {
        /// <summary>
        /// Verbosity gate that the outgoing-request and client-response loggers check before they
        /// buffer anything; log must implement Solsanex.MMS.Logging.ILog.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static bool IsLogLevelEnabled(object log, Solsanex.MMS.Logging.LogLevel level) => ((Solsanex.MMS.Logging.ILog)log).IsEnabled(level);
        /// <summary>
        /// Returns the HttpMethod boxed as object, and the caller turns it into text with a
        /// null-conditional ToString.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetRequestMethod(object request) => ((System.Net.Http.HttpRequestMessage)request).Method;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetRequestUri(object request) => ((System.Net.Http.HttpRequestMessage)request).RequestUri;
        /// <summary>
        /// Takes the Uri returned by GetRequestUri; a null RequestUri casts fine but reading
        /// AbsolutePath then throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetAbsolutePath(object uri) => ((System.Uri)uri).AbsolutePath;
        /// <summary>
        /// Forwards the numeric id to Resources3.StringTable.cvp and returns its result as object;
        /// callers cast it to string and use it as a separator, a message prefix or a format
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetText(int id) { return Resources3.StringTable.cvp(id); }
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetRequestVersion(object request) => ((System.Net.Http.HttpRequestMessage)request).Version;
        /// <summary>
        /// The cast means text must be a string or null; a null string writes only a line
        /// terminator, while any other type throws instead of being formatted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static void WriteLineTo(object writer, object text) => ((System.IO.TextWriter)writer).WriteLine((string)text);
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetRequestHeaders(object request) => ((System.Net.Http.HttpRequestMessage)request).Headers;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static void Release(object disposable) => ((System.IDisposable)disposable).Dispose();
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetRequestContent(object request) => ((System.Net.Http.HttpRequestMessage)request).Content;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetContentHeaders(object content) => ((System.Net.Http.HttpContent)content).Headers;
        /// <summary>
        /// Each argument must be a string or null, and string concatenation treats null as empty,
        /// so Concatenate("Host", null, "x") gives "Hostx".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object Concatenate(object first, object second, object third) { return (string)first + (string)second + (string)third; }
        [MethodImpl(MethodImplOptions.NoInlining)] internal static bool AdvanceEnumerator(object enumerator) => ((System.Collections.IEnumerator)enumerator).MoveNext();
        [MethodImpl(MethodImplOptions.NoInlining)] internal static void WriteBlankLine(object writer) => ((System.IO.TextWriter)writer).WriteLine();
        [MethodImpl(MethodImplOptions.NoInlining)] internal static void FlushWriter(object writer) => ((System.IO.TextWriter)writer).Flush();
        /// <summary>
        /// MemoryStream.ToArray copies the written bytes and still works after the stream is
        /// closed, so callers can use it after the wrapping StreamWriter has been disposed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object ToByteArray(object stream) => ((System.IO.MemoryStream)stream).ToArray();
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetHttpMethod(object request) => ((Solsanex.MMS.IHttpRequest)request).Method;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetHttpHeaders(object request) => ((Solsanex.MMS.IHttpRequest)request).Headers;
        /// <summary>
        /// Returns the collection's keys as a string array; callers walk it and fetch each value by
        /// name through GetHeaderValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetAllKeys(object collection) => ((System.Collections.Specialized.NameValueCollection)collection).AllKeys;
        /// <summary>
        /// The NameValueCollection indexer returns all values stored under a name joined by commas,
        /// or null when the name is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetHeaderValue(object collection, object name) => ((System.Collections.Specialized.NameValueCollection)collection)[(string)name];
        /// <summary>
        /// Decodes the whole byte array with the given encoding; a null bytes argument makes
        /// GetString throw ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object DecodeBytes(object encoding, object bytes) => ((System.Text.Encoding)encoding).GetString((byte[])bytes);
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetUserHostAddress(object request) => ((Solsanex.MMS.IHttpRequest)request).UserHostAddress;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object ConcatStrings(object first, object second) { return (string)first + (string)second; }
        /// <summary>
        /// Hands a message and the raw byte payload to the LogExtension.Trace overload that takes a
        /// byte array; the trace routines emit their buffered dump through this wrapper or through
        /// a direct Trace call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static void TraceBytes(object log, object message, object data) { Solsanex.MMS.Logging.LogExtension.Trace((Solsanex.MMS.Logging.ILog)log, (string)message, (byte[])data); }
        /// <summary>
        /// Returns the number of bytes actually read, which may be fewer than count; zero means the
        /// stream has no more data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static int ReadStream(object stream, object buffer, int offset, int count) => ((System.IO.Stream)stream).Read((byte[])buffer, offset, count);
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetListenerMethod(object request) => ((System.Net.HttpListenerRequest)request).HttpMethod;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetRawUrl(object request) => ((System.Net.HttpListenerRequest)request).RawUrl;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetListenerHeaders(object request) => ((System.Net.HttpListenerRequest)request).Headers;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetResponseProtocolVersion(object response) => ((System.Net.HttpListenerResponse)response).ProtocolVersion;
        /// <summary>
        /// Returns the status code as a plain int, so callers can append or format it without
        /// unboxing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static int GetResponseStatusCode(object response) => ((System.Net.HttpListenerResponse)response).StatusCode;
        /// <summary>
        /// string.Concat over a string array, where null elements count as empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object ConcatArray(object parts) { return string.Concat((string[])parts); }
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetResponseHeaders(object response) => ((System.Net.HttpListenerResponse)response).Headers;
        /// <summary>
        /// Encoding.Default depends on the runtime: it is the system ANSI code page on .NET
        /// Framework and UTF-8 on .NET Core and later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetDefaultEncoding() { return System.Text.Encoding.Default; }
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetRemoteEndPoint(object request) => ((System.Net.HttpListenerRequest)request).RemoteEndPoint;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetHttpResponse(object context) => ((Solsanex.MMS.IHttpContext)context).Response;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static int GetHttpStatusCode(object response) => ((Solsanex.MMS.IHttpResponse)response).StatusCode;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetContentType(object response) => ((Solsanex.MMS.IHttpResponse)response).ContentType;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetHttpRequest(object context) => ((Solsanex.MMS.IHttpContext)context).Request;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetClientResponseVersion(object response) => ((System.Net.Http.HttpResponseMessage)response).Version;
        /// <summary>
        /// Returns the HttpStatusCode enum; the client-response logger casts it to int so that the
        /// number is printed rather than the enum name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static System.Net.HttpStatusCode GetClientStatusCode(object response) => ((System.Net.Http.HttpResponseMessage)response).StatusCode;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetReasonPhrase(object response) => ((System.Net.Http.HttpResponseMessage)response).ReasonPhrase;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetClientResponseHeaders(object response) => ((System.Net.Http.HttpResponseMessage)response).Headers;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static object GetClientResponseContent(object response) => ((System.Net.Http.HttpResponseMessage)response).Content;
    }
}
