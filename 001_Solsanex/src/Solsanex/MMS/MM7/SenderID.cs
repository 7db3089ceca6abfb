/*
 * Groups the identifiers of a message sender: two string IDs, VASPID and VASID, plus an Address.
 * The constructors set all three at once, one building the Address from a string and the other
 * taking an existing Address.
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

	public class SenderID
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string vaspId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string vasId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Address senderAddress;

		public string VASPID
		{
			get
			{
				return vaspId;
			}
			set
			{
				vaspId = value;
			}
		}

		public string VASID
		{
			get
			{
				return vasId;
			}
			set
			{
				vasId = value;
			}
		}

		public Address SenderAddress
		{
			get
			{
				return senderAddress;
			}
			set
			{
				senderAddress = value;
			}
		}

		public SenderID()
		{
		}

		/// <summary>
		/// The parameters have the same names as the properties, so the this. prefix is what sends
		/// each value to the property instead of back to the parameter.
		/// </summary>
		public SenderID(string VASPID, string VASID, string senderAddress)
		{
			this.VASID = VASID;
			this.VASPID = VASPID;
			// Turns the string into an Address here, so callers that only have text need not build
			// one themselves.
			SenderAddress = new Address(senderAddress);
		}

		public SenderID(string VASPID, string VASID, Address senderAddress)
		{
			this.VASID = VASID;
			this.VASPID = VASPID;
			SenderAddress = senderAddress;
		}
	}

}
