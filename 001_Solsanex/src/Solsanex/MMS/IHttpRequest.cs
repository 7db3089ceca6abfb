/*
 * Exposes an incoming HTTP request as getters only: URL, method, client address, headers, content
 * type, length and body stream.
 */
using System;
using System.Collections.Specialized;
using System.IO;

namespace Solsanex.MMS
{
    public interface IHttpRequest
    {
        Uri Url { get; }
        string Method { get; }
        string UserHostAddress { get; }
        long ContentLength { get; }
        Stream InputStream { get; }
        NameValueCollection Headers { get; }
        string ContentType { get; }
    }
}
