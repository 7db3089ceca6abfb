/*
 * Exposes an HttpListenerRequest through IHttpRequest as read-only properties. Each property reads
 * the matching listener member on every call instead of caching it, so values always reflect the
 * live request. The request is stored as object and cast back to HttpListenerRequest, either
 * inline or inside small static helpers. The constructor first runs a bootstrap call and the type
 * initializer another.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using Solsanex.MMS;

namespace App.Http.Request
{
	internal class RequestAdapter : IHttpRequest
	{
		/// <summary>
		/// Always the HttpListenerRequest passed to the constructor; the static helpers cast it
		/// back.
		/// </summary>
		private readonly object request;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RequestAdapter(HttpListenerRequest request)
		{
			EnsureLoaded();
			this.request = request;
		}

		public Uri Url
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (Uri)GetListenerUrl(request);
			}
		}

		public string Method
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)GetListenerMethod(request);
			}
		}

		public string UserHostAddress
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ((HttpListenerRequest)request).UserHostAddress;
			}
		}

		public long ContentLength
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Passes ContentLength64 through unchanged, which the listener reports as -1 when
				// the body length is not known in advance, for example with a chunked body.
				// Callers must not treat the value as a buffer size without checking it.
				return GetListenerContentLength(request);
			}
		}

		public Stream InputStream
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The body is read off the connection as it is consumed, so whichever caller reads
				// first takes the bytes and a later reader sees only what remains.
				return (Stream)GetListenerInputStream(request);
			}
		}

		public NameValueCollection Headers
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (NameValueCollection)GetListenerHeaders(request);
			}
		}

		public string ContentType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Returns the raw Content-Type header, parameters included, or null when the
				// client sent none.
				return (string)GetListenerContentType(request);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static RequestAdapter()
		{
			InitializeDependencies();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EnsureLoaded()
		{
			Bootstrap3.Bootstrapper.cyp();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListenerUrl(object request)
		{
			return ((HttpListenerRequest)request).Url;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListenerMethod(object request)
		{
			return ((HttpListenerRequest)request).HttpMethod;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long GetListenerContentLength(object request)
		{
			return ((HttpListenerRequest)request).ContentLength64;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListenerInputStream(object request)
		{
			return ((HttpListenerRequest)request).InputStream;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListenerHeaders(object request)
		{
			return ((HttpListenerRequest)request).Headers;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListenerContentType(object request)
		{
			return ((HttpListenerRequest)request).ContentType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeDependencies()
		{
			Bootstrap4.RuntimeBootstrap.kLjw4iIsCLsZtxc4lksN0j();
		}
	}
}
