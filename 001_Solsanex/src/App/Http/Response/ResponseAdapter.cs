/*
 * Exposes an HttpListenerResponse through IHttpResponse. Status, content type, length and headers
 * pass straight through to the listener response, and Write encodes text and sends it to the
 * output stream asynchronously. GetHeaders is public so HttpContextAdapter can set the Server
 * header while it builds the context. The listener sends status and headers with the first body
 * bytes, so callers must set those before calling Write. Close comes last.
 */
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Solsanex.MMS;

namespace App.Http.Response
{
	internal class ResponseAdapter : IHttpResponse
	{
		/// <summary>
		/// Always the HttpListenerResponse given to the constructor, stored as object and cast back
		/// in each member.
		/// </summary>
		private readonly object response;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ResponseAdapter(HttpListenerResponse response)
		{
			EnsureLoaded();
			this.response = response;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NameValueCollection GetHeaders()
		{
			return (NameValueCollection)GetListenerHeaders(response);
		}

		public int StatusCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ((HttpListenerResponse)response).StatusCode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// HttpListenerResponse rejects codes below 100 or above 999 with a
				// ProtocolViolationException, which surfaces here unchanged.
				SetListenerStatusCode(response, value);
			}
		}

		public string ContentType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ((HttpListenerResponse)response).ContentType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				((HttpListenerResponse)response).ContentType = value;
			}
		}

		public long ContentLength
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetListenerContentLength(response);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Must be set before the first Write, and the bytes written must then add up to
				// exactly this length.
				SetListenerContentLength(response, value);
			}
		}

		public Stream OutputStream
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (Stream)GetListenerOutputStream(response);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Close()
		{
			((HttpListenerResponse)response).Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddHeader(string name, string value)
		{
			AddListenerHeader(response, name, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Task Write(string text)
		{
			// Null when no encoding was chosen for the response; in that case the text falls back
			// to UTF-8.
			object encoding = ((HttpListenerResponse)response).ContentEncoding;
			if (encoding == null)
			{
				encoding = GetDefaultEncoding();
			}
			// With UTF-8, "héllo" becomes 6 bytes, because "é" takes two. A ContentLength set
			// beforehand must count bytes like these, not characters.
			byte[] bytes = (byte[])EncodeText(encoding, text);
			// Returns the write task without awaiting it. The caller has to await it before
			// writing again or calling Close, so that writes do not overlap and the body is not
			// cut off.
			return ((Stream)GetListenerOutputStream(response)).WriteAsync(bytes, 0, bytes.Length);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ResponseAdapter()
		{
			Bootstrap4.RuntimeBootstrap.kLjw4iIsCLsZtxc4lksN0j();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EnsureLoaded()
		{
			Bootstrap3.Bootstrapper.cyp();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListenerHeaders(object response)
		{
			return ((HttpListenerResponse)response).Headers;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetListenerStatusCode(object response, int statusCode)
		{
			((HttpListenerResponse)response).StatusCode = statusCode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long GetListenerContentLength(object response)
		{
			return ((HttpListenerResponse)response).ContentLength64;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetListenerContentLength(object response, long length)
		{
			((HttpListenerResponse)response).ContentLength64 = length;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListenerOutputStream(object response)
		{
			return ((HttpListenerResponse)response).OutputStream;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddListenerHeader(object response, object name, object value)
		{
			((HttpListenerResponse)response).AddHeader((string)name, (string)value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDefaultEncoding()
		{
			return System.Text.Encoding.UTF8;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object EncodeText(object encoding, object text)
		{
			return ((System.Text.Encoding)encoding).GetBytes((string)text);
		}
	}
}
