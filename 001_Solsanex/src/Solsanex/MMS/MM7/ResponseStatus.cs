/*
 * Holds an MM7 status code, a text derived from that code and optional details, and writes them
 * out as XML elements. Setting StatusCode always recomputes StatusText through a fixed lookup, so
 * a custom text must be assigned after the code or it is overwritten. Static helpers and the
 * shared OK instance build common statuses.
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

	public class ResponseStatus
	{
		private int statusCode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string statusText;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string details;

		/// <summary>
		/// A single shared instance, created by the static constructor with code 1000.
		/// </summary>
		public static ResponseStatus OK;

		public int StatusCode
		{
			get
			{
				return statusCode;
			}
			set
			{
				statusCode = value;
				// Keeps the text in step with the code. For example, setting 4003 replaces any
				// earlier text with the entry for 4003.
				StatusText = GetStatusText(statusCode);
			}
		}

		public string StatusText
		{
			get
			{
				return statusText;
			}
			set
			{
				statusText = value;
			}
		}

		public string Details
		{
			get
			{
				return details;
			}
			set
			{
				details = value;
			}
		}

		public ResponseStatus()
		{
			StatusCode = 1000;
		}

		public ResponseStatus(int code)
		{
			StatusCode = code;
		}

		public static ResponseStatus ServerError(string details = null)
		{
			return new ResponseStatus(3000, details);
		}

		public static ResponseStatus UnsupportedOperation(string details = null)
		{
			return new ResponseStatus(4003, details);
		}

		/// <summary>
		/// Chains to the code constructor first, so StatusText is already set before Details is
		/// assigned. Null details leave Details null, and WriteXml then omits it.
		/// </summary>
		public ResponseStatus(int code, string details)
			: this(code)
		{
			Details = details;
		}

		private string GetStatusText(int code)
		{
			switch (code)
			{
			case 1000:
				return Resources3.StringTable.cvp(25350);
			case 1100:
				return Resources3.StringTable.cvp(25368);
			case 2000:
				return Resources3.StringTable.cvp(6112);
			case 2001:
				return Resources3.StringTable.cvp(25402);
			case 2002:
				return Resources3.StringTable.cvp(25446);
			case 2003:
				return Resources3.StringTable.cvp(25476);
			case 2004:
				return Resources3.StringTable.cvp(25514);
			case 2005:
				return Resources3.StringTable.cvp(25570);
			case 2006:
				return Resources3.StringTable.cvp(25614);
			case 2007:
				return Resources3.StringTable.cvp(25654);
			case 3000:
				return Resources3.StringTable.cvp(25702);
			case 3001:
				return Resources3.StringTable.cvp(25730);
			case 3002:
				return Resources3.StringTable.cvp(25758);
			case 3003:
				return Resources3.StringTable.cvp(25794);
			case 4000:
				return Resources3.StringTable.cvp(25862);
			case 4001:
				return Resources3.StringTable.cvp(25908);
			case 4002:
				return Resources3.StringTable.cvp(25958);
			case 4003:
				return Resources3.StringTable.cvp(26000);
			case 4004:
				return Resources3.StringTable.cvp(26046);
			case 4005:
				return Resources3.StringTable.cvp(26082);
			case 4006:
				return Resources3.StringTable.cvp(26112);
			case 4007:
				return Resources3.StringTable.cvp(26154);
			// Any code not listed, including 0 or a negative value, gets one shared fallback text
			// instead of an exception.
			default:
				return Resources3.StringTable.cvp(26186);
			}
		}

		internal void WriteXml(XmlTextWriter writer)
		{
			// The code element is always written, even for 0. The text and details elements follow
			// only when they are non-empty, so the order is code, text, details.
			writer.WriteStartElement(Resources3.StringTable.cvp(3562));
			writer.WriteValue(StatusCode);
			writer.WriteEndElement();
			if (!string.IsNullOrEmpty(StatusText))
			{
				writer.WriteStartElement(Resources3.StringTable.cvp(2548));
				writer.WriteValue(StatusText);
				writer.WriteEndElement();
			}
			if (!string.IsNullOrEmpty(Details))
			{
				writer.WriteStartElement(Resources3.StringTable.cvp(3586));
				writer.WriteValue(Details);
				writer.WriteEndElement();
			}
		}

		static ResponseStatus()
		{
			OK = new ResponseStatus(1000);
		}
	}

}
