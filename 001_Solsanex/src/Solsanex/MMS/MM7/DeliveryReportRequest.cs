/*
 * Holds a delivery report as a mutable object on RSGenericRequest. Each property only reads and
 * writes a private field, with no validation, so reference fields stay null and Date reads
 * DateTime.MinValue until assigned. Unlike DeliverRequest, the empty constructor creates no
 * sub-objects. Response is a plain link to a DeliveryReportResponse that nothing here fills in.
 */
using System;
using System.Diagnostics;

namespace Solsanex.MMS.MM7
{
	public class DeliveryReportRequest : RSGenericRequest
	{
		public DeliveryReportRequest()
		{
		}

		public string MessageID
		{
			get
			{
				return this.messageId;
			}
			set
			{
				this.messageId = value;
			}
		}

		public Address Recipient
		{
			get
			{
				return this.recipient;
			}
			set
			{
				this.recipient = value;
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

		public DateTime Date
		{
			get
			{
				return this.date;
			}
			set
			{
				this.date = value;
			}
		}

		/// <summary>
		/// MMStatus and MMStatusExtension are stored independently, so setting one leaves the other
		/// unchanged and they can disagree.
		/// </summary>
		public DeliveryStatus MMStatus
		{
			get
			{
				return this.mmStatus;
			}
			set
			{
				this.mmStatus = value;
			}
		}

		public MMStatusExtensionType MMStatusExtension
		{
			get
			{
				return this.mmStatusExtension;
			}
			set
			{
				this.mmStatusExtension = value;
			}
		}

		public string StatusText
		{
			get
			{
				return this.statusText;
			}
			set
			{
				this.statusText = value;
			}
		}

		/// <summary>
		/// ApplicID, ReplyApplicID and AuxApplicInfo are stored exactly as given, including null or
		/// empty strings.
		/// </summary>
		public string ApplicID
		{
			get
			{
				return this.applicId;
			}
			set
			{
				this.applicId = value;
			}
		}

		public string ReplyApplicID
		{
			get
			{
				return this.replyApplicId;
			}
			set
			{
				this.replyApplicId = value;
			}
		}

		public string AuxApplicInfo
		{
			get
			{
				return this.auxApplicInfo;
			}
			set
			{
				this.auxApplicInfo = value;
			}
		}

		public CapabilitiesType UACapabilities
		{
			get
			{
				return this.uaCapabilities;
			}
			set
			{
				this.uaCapabilities = value;
			}
		}

		/// <summary>
		/// Only a reference slot: assigning it does not set anything on the response object, so any
		/// link back from the response to this request must be made separately.
		/// </summary>
		public DeliveryReportResponse Response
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
		private string messageId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Address recipient;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Address sender;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime date;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DeliveryStatus mmStatus;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MMStatusExtensionType mmStatusExtension;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string statusText;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string applicId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string replyApplicId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string auxApplicInfo;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CapabilitiesType uaCapabilities;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DeliveryReportResponse response;
	}
}
