using System.Xml.Serialization;

namespace Solsanex.MMS.MM7
{
	/// <summary>
	/// Summary description for CancelRequest.
	/// </summary>
	public class CancelRequest : VASPGenericRequest
	{
		/// <summary>
		/// Identifies the earlier message this request is meant to cancel.
		/// </summary>
		public string MessageID;
		public CancelRequest()
		{
		}
	}
}
