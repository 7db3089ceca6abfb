/*
 * Wraps an HttpListenerContext so the rest of the program sees it through IHttpContext. The
 * constructor builds a RequestAdapter and a ResponseAdapter over the listener's request and
 * response. It then writes the MM7Server's ServerName into the response's Server header, before
 * any handler gets the context. User prefers a principal assigned through its setter and otherwise
 * falls back to the listener's own user. The static helpers each do one cast and one member access
 * on the object-typed fields.
 */
using System.Collections.Specialized;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using App.Http.Response;
using Solsanex.MMS;

namespace App.Http.Context
{
	internal class HttpContextAdapter : IHttpContext
	{
		/// <summary>
		/// Typed as object and cast back to HttpListenerContext on use; after construction it is
		/// read only for the fallback in User.
		/// </summary>
		private readonly object listenerContext;

		private readonly object request;

		private readonly object response;

		/// <summary>
		/// Stays null until the setter runs. Assigning null brings back the listener's user on the
		/// next read.
		/// </summary>
		private object user;

		/// <summary>
		/// Wraps the listener's request and response, and names the server in the response's
		/// Server header.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HttpContextAdapter(MM7Server server, HttpListenerContext context)
		{
			EnsureLoaded();
			listenerContext = context;
			request = new App.Http.Request.RequestAdapter((HttpListenerRequest)GetListenerRequest(context));
			response = new ResponseAdapter((HttpListenerResponse)GetListenerResponse(context));
			// The NameValueCollection indexer replaces any earlier values for "Server" rather than
			// appending. Setting it here means the header is present even when a handler never
			// touches the headers.
			SetHeaderValue(GetResponseHeaders(response), "Server", GetServerName(server));
		}

		public IHttpResponse Response
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (IHttpResponse)response;
			}
		}

		public IPrincipal User
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A set principal always wins, so a handler can swap the identity without changing
				// the listener context.
				if (user != null)
				{
					return (IPrincipal)user;
				}
				return (IPrincipal)GetListenerUser(listenerContext);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				user = value;
			}
		}

		public IHttpRequest Request
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (IHttpRequest)request;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static HttpContextAdapter()
		{
			InitializeDependencies();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EnsureLoaded()
		{
			Bootstrap3.Bootstrapper.cyp();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListenerRequest(object context)
		{
			return ((HttpListenerContext)context).Request;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListenerResponse(object context)
		{
			return ((HttpListenerContext)context).Response;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetResponseHeaders(object response)
		{
			return ((ResponseAdapter)response).GetHeaders();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LookupValue(int index)
		{
			return Resources3.StringTable.cvp(index);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetServerName(object server)
		{
			return ((MM7Server)server).ServerName;
		}

		/// <summary>
		/// Both name and value arrive as object and must really be strings, or the casts throw
		/// InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetHeaderValue(object headers, object name, object value)
		{
			((NameValueCollection)headers)[(string)name] = (string)value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListenerUser(object context)
		{
			return ((HttpListenerContext)context).User;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeDependencies()
		{
			Bootstrap4.RuntimeBootstrap.kLjw4iIsCLsZtxc4lksN0j();
		}
	}
}
