/*
 * Builds the reply to a DeliverRequest. The one-argument constructor copies the request's
 * TransactionID and MM7Version into the base GenericResponse and keeps a back-reference, so the
 * reply echoes the transaction it answers.
 */
using System.Diagnostics;

namespace Solsanex.MMS.MM7
{
	public class DeliverResponse : GenericResponse
	{
		public DeliverResponse()
		{
		}

		public DeliverResponse(DeliverRequest request)
		{
			this.Request = request;
			// This line dereferences request, so a null request throws a NullReferenceException
			// here.
			base.TransactionID = request.TransactionID;
			base.MM7Version = request.MM7Version;
		}

		public string ServiceCode
		{
			get
			{
				return this.serviceCode;
			}
			set
			{
				this.serviceCode = value;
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

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string serviceCode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DeliverRequest request;
	}
}
