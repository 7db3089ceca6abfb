using System;
using Resources3;

namespace Solsanex.MMS.MM7
{
	/// <summary>
	/// Represents an MM7 Address element
	/// </summary>
	[Serializable]
	public class Address
	{
		#region Private Members

		private bool? displayOnly;

		private string number;

		private string rfc2822Address;

		private string shortCode;

		#endregion

		#region Public Properties

		/// <summary>
		/// A flag to let the filtering server and the MMSC know this address is for display
		/// only and should not be routed by the MMSC. This address should not be included in the
		/// MM1_submit.REQ message sent to the MMSC. A value of false is the same as not present.
		/// </summary>
		public bool? DisplayOnly
		{
			get { return this.displayOnly; }
			set { this.displayOnly = value; }
		}

		/// <summary>
		/// Gets or sets the number.
		/// </summary>
		/// <value>The number.</value>
		public string Number
		{
			get { return this.number; }
			set { this.number = value; }
		}

		/// <summary>
		/// Gets or sets the RFC2822 address.
		/// </summary>
		/// <value>The RFC 2822 address.</value>
		public string RFC2822Address
		{
			get { return this.rfc2822Address; }
			set { this.rfc2822Address = value; }
		}

		/// <summary>
		/// Gets or sets the short code.
		/// </summary>
		/// <value>The short code.</value>
		public string ShortCode
		{
			get { return this.shortCode; }
			set { this.shortCode = value; }
		}

		#endregion

		#region Public Methods and Delegates

		/// <summary>
		/// Initializes a new instance of the <see cref="Address"/> class.
		/// </summary>
		public Address()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Address"/> class.
		/// </summary>
		/// <param name="number">The number.</param>
		public Address(string number)
		{
			// MM7 Address spec
            // http://www.3gpp.org/ftp/specs/html-info/29140.htm

            string lowerCaseAddress = number.ToLower();

            // Text ending in either table suffix or starting with "+" is treated as a phone
            // number; this test runs before the "@" test, so such text is never read as an e-mail
            // style address.
            if (lowerCaseAddress.EndsWith(StringTable.cvp(25006)) || lowerCaseAddress.StartsWith("+") || lowerCaseAddress.EndsWith(StringTable.cvp(25036)))
            {
                // Anything from the first "/" onward is dropped, e.g. "+4512345678/TYPE=PLMN"
                // keeps "+4512345678".
                if (number.IndexOf("/") >= 0)
                    this.number = number.Substring(0, number.IndexOf("/"));
                else
                    this.number = number;
            }
            else if ((lowerCaseAddress.IndexOf("@") > 0) || (lowerCaseAddress.EndsWith(">")))
            {
                if (number.IndexOf("/") >= 0)
                    this.rfc2822Address = number.Substring(0, number.IndexOf("/"));
                else
                    this.rfc2822Address = number;
            }
            else
                this.shortCode = number;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Address"/> class.
		/// </summary>
		/// <param name="addrtype">The addrtype.</param>
		/// <param name="number">The number.</param>
		public Address(AddressTypes addrtype, string number)
		{
			// An unlisted type sets no field, leaving an address whose ToString returns an empty
			// string.
			switch (addrtype)
			{
				case AddressTypes.Number:
					this.number = number;
					break;
				case AddressTypes.RFC2822Address:
					this.rfc2822Address = number;
					break;
				case AddressTypes.ShortCode:
					this.shortCode = number;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</returns>
		public override string ToString()
		{
			string retVal;

			bool isNumberFilled = !string.IsNullOrEmpty(this.number);
			bool isAddressFilled = !string.IsNullOrEmpty(this.rfc2822Address);
			bool isShortCodeFilled = !string.IsNullOrEmpty(this.shortCode);

            // Only one field is reported, in the order number, RFC 2822 address, short code; empty
            // strings count as unset.
            if (isNumberFilled)
                retVal = this.number;
            else if (isAddressFilled)
                retVal = this.rfc2822Address;
            else if (isShortCodeFilled)
                retVal = this.shortCode;
            else
                retVal = "";

            return retVal;
		}

		#endregion
	}
}
