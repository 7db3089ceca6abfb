/*
 * Carries one delivered MM7 request to event handlers. The server and HTTP context are fixed in
 * the constructor and cannot be changed. Request and Message are not set by the constructor, so
 * they read null until something assigns them through their setters, and a handler must allow for
 * that.
 */
using System;
using System.Diagnostics;

namespace Solsanex.MMS.MM7
{
	public class DeliverReqEventArgs : EventArgs
	{
		public DeliverReqEventArgs(MM7Server server, IHttpContext httpContext)
		{
			this.server = server;
			this.httpContext = httpContext;
		}

		public MM7Server Server
		{
			get
			{
				return this.server;
			}
		}

		public IHttpContext Context
		{
			get
			{
				return this.httpContext;
			}
		}

		public DeliverRequest Request
		{
			get
			{
				return this.request;
			}
			set
			{
				this.request = value;
			}
		}

		public MMSMessage Message
		{
			get
			{
				return this.message;
			}
			set
			{
				this.message = value;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly MM7Server server;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly IHttpContext httpContext;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DeliverRequest request;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MMSMessage message;
	}
}
