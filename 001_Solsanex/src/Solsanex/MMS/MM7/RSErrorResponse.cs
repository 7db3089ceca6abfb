/*
 * Builds MM7 error responses that carry a version, a transaction ID and a ResponseStatus. Each
 * response is built either from explicit values or from an incoming GenericRequest, so the reply
 * echoes that request's MM7Version and TransactionID.
 */
namespace Solsanex.MMS.MM7
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.Linq;
	using global::System.Text;
	using global::System.Xml;
	using global::System.Net;
	using global::System.Xml.Serialization;
	using global::System.Diagnostics;
	using global::System.Runtime.Serialization;
	using global::System.Threading.Tasks;
	using global::System.Net.Http;

	public class RSErrorResponse : GenericErrorResponse
	{
		public RSErrorResponse()
		{
		}

		public RSErrorResponse(string version, string transactionId, int code, string details)
		{
			MM7Version = version;
			TransactionID = transactionId;
			Status = new ResponseStatus(code, details);
		}

		/// <summary>
		/// req must not be null, because its MM7Version and TransactionID are read directly.
		/// </summary>
		public RSErrorResponse(GenericRequest req, ResponseStatus status)
		{
			MM7Version = req.MM7Version;
			TransactionID = req.TransactionID;
			Status = status;
		}

		/// <summary>
		/// This works like the constructor above, but it builds the status from a code and details,
		/// so ResponseStatus fills StatusText from the code.
		/// </summary>
		public RSErrorResponse(GenericRequest req, int code, string details)
		{
			MM7Version = req.MM7Version;
			TransactionID = req.TransactionID;
			Status = new ResponseStatus(code, details);
		}
	}

}
