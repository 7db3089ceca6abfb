/*
 * Extends GenericRequest with one extra string, MMSRelayServerID, which is kept in a private field
 * behind a plain get/set property with no checks.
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

	public class RSGenericRequest : GenericRequest
	{
		/// <summary>
		/// Hidden from the debugger's variable view, so inspect the value through MMSRelayServerID
		/// instead.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string relayServerId;

		public string MMSRelayServerID
		{
			get
			{
				return relayServerId;
			}
			set
			{
				relayServerId = value;
			}
		}

		public RSGenericRequest()
		{
		}
	}

}
