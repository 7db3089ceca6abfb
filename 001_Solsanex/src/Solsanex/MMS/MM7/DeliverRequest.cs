/*
 * Holds a delivered message as a mutable object on top of RSGenericRequest. Each property only
 * reads and writes its private field. Recipients is the one member created up front; everything
 * else keeps its default until assigned.
 */
using System;
using System.Diagnostics;

namespace Solsanex.MMS.MM7
{
	/// <summary>
	/// A delivered message as received over the link; every member is a plain field with no
	/// validation, so any of them but Recipients may be null or default.
	/// </summary>
	public class DeliverRequest : RSGenericRequest
	{
		public DeliverRequest()
		{
			// A new request therefore starts with an empty recipient set rather than null, but the
			// Recipients setter can still replace it with null.
			this.recipients = new Recipients();
		}

		public string LinkedID
		{
			get
			{
				return this.linkedId;
			}
			set
			{
				this.linkedId = value;
			}
		}

		public Address Sender
		{
			get
			{
				return this.sender;
			}
			set
			{
				this.sender = value;
			}
		}

		public Recipients Recipients
		{
			get
			{
				return this.recipients;
			}
			set
			{
				this.recipients = value;
			}
		}

		/// <summary>
		/// DateTime is a value type, so a request whose TimeStamp was never set reads
		/// DateTime.MinValue, not null; check for that value rather than null.
		/// </summary>
		public DateTime TimeStamp
		{
			get
			{
				return this.timeStamp;
			}
			set
			{
				this.timeStamp = value;
			}
		}

		public string ReplyChargingID
		{
			get
			{
				return this.replyChargingId;
			}
			set
			{
				this.replyChargingId = value;
			}
		}

		public Priorities Priority
		{
			get
			{
				return this.priority;
			}
			set
			{
				this.priority = value;
			}
		}

		public string Subject
		{
			get
			{
				return this.subject;
			}
			set
			{
				this.subject = value;
			}
		}

		public string ContentHref
		{
			get
			{
				return this.contentHref;
			}
			set
			{
				this.contentHref = value;
			}
		}

		/// <summary>
		/// Neither this constructor nor any setter here fills Response. The
		/// DeliverResponse(DeliverRequest) constructor links the response back to its request, but
		/// the caller must set this property as well.
		/// </summary>
		public DeliverResponse Response
		{
			get
			{
				return this.response;
			}
			set
			{
				this.response = value;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string linkedId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Address sender;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Recipients recipients;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime timeStamp;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string replyChargingId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Priorities priority;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string subject;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string contentHref;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DeliverResponse response;
	}
}
