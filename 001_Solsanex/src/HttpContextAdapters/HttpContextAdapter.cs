/*
 * Presents a MIME message codec through an HTTP context interface so that request-reading code can
 * consume it. The context exposes one request adapter, built in the constructor; its response and
 * user, like the adapter's URL, method and host address, throw NotSupportedException. The adapter
 * reads from the stored message on each property access.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using Solsanex.MMS;
using MmsCodec;
using Mime;

namespace HttpContextAdapters
{
    partial class HttpContextAdapter : IHttpContext
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IHttpRequest _requestImpl;

        /// <summary>
        /// The request adapter is created once here and returned by every read of Request.
        /// </summary>
        public HttpContextAdapter(MimeMessageCodec message)
        {
            _requestImpl = new RequestAdapter(message);
        }

        #region IHttpContext Members

        public IHttpRequest Request => _requestImpl;

        public IHttpResponse Response => throw new NotSupportedException();

        public IPrincipal User
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        #endregion

        internal partial class RequestAdapter : IHttpRequest
        {
            private readonly object _message;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly NameValueCollection _headers;

            public RequestAdapter(MimeMessageCodec message)
            {
                _message = message;
                // Headers start empty, and nothing here fills them from the message.
                _headers = new NameValueCollection();
            }

            public Uri Url => throw new NotSupportedException();

            public string Method => throw new NotSupportedException();

            public string UserHostAddress => throw new NotSupportedException();

            public long ContentLength
            {
                get
                {
                    // Serializes the whole message on each read and reports the byte count of that
                    // output.
                    return ((MimeMessageCodec)_message).ToBytes().Length;
                }
            }

            public Stream InputStream
            {
                get
                {
                    // Here and in ContentType the stored message is cast to MimePart, while
                    // ContentLength casts it to MimeMessageCodec.
                    return ((MimePart)_message).GetContentStream();
                }
            }

            public NameValueCollection Headers => _headers;

            public string ContentType
            {
                get
                {
                    return ((MimePart)_message).GetContentHeader().ToString();
                }
            }
        }
    }
}
