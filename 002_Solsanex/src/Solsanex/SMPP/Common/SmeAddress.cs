using System;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Smpp Originator / Recipient Address
    /// </summary>
    public class SmeAddress : IAddress
    {        
         /// <summary>
        /// Defines the address TON value.
        /// </summary>
        public AddressTON TON { get; set; }

        /// <summary>
        /// Defines the address NPI value.
        /// </summary>
        public AddressNPI NPI { get; set; }

        /// <summary>
        /// Defines the address value as a string.
        /// </summary>
        public string Address {
            get {
                return addr;
            }
            set {
                addr = value;
            }
        }

        private string addr;

        #region Constructors
        /// <summary>
        /// Creates Smpp Originator / Recipient Address with default TON / NPI values
        /// </summary>
        public SmeAddress()
        {
            // TON and NPI keep their enum default here, since only Address is assigned.
            this.Address = string.Empty;
        }

        /// <summary>
        /// Creates Smpp Originator / Recipient Address with specified values
        /// </summary>
        /// <param name="address">Address</param>
        /// <param name="ton">TON value</param>
        /// <param name="npi">NPI value</param>
        public SmeAddress(string address, AddressTON ton, AddressNPI npi)
        {
            this.Address = address;
            this.TON = ton;
            this.NPI = npi;
        }

        /// <summary>
        /// Creates Smpp Originator / Recipient Address with TON / NPI defined from the address value
        /// </summary>
        /// <param name="address">Address</param>
        public SmeAddress(string address)
        {
            this.Address = address;
            this.TON = GetTon(address);
            this.NPI = GetNpi(address);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Automatically defines TON from the specified address value
        /// </summary>
        /// <param name="address">An address to define the TON from</param>
        /// <returns>Defined TON value</returns>
        AddressTON GetTon(string address)
        {
            // Starts as Unknown; only a 6- or 7-digit all-digit address falls through to keep this
            // value.
            var result = AddressTON.Unknown;

            // TON is "unknown" when the address is null or empty
            if (String.IsNullOrEmpty(address)) return result;

            // TON is always "international" when the address starts with "+"
            if (address.StartsWith("+")) return AddressTON.International;

            // TON is "alphanumeric" if at least one of the address symbols is not a digit
            for (int i = 0; i < address.Length; i++) if (!Char.IsDigit(address, i)) return AddressTON.Alphanumeric;

            // When the address consists of 1-5 digits only it can be a "network specific" address
            if (address.Length <= 5) result = AddressTON.NetworkSpecific;

            // When the address consists of 8 digits only it can be a "national" address
            else if (address.Length == 8) result = AddressTON.National;

            // When the address consists of more than 8 digits it is an "international" address
            else if (address.Length > 8) result = AddressTON.International;

            // Any other usecase is considered as an "unknown" address
            else result = AddressTON.Unknown;

            return result;
        }
        /// <summary>
        /// Automatically defines NPI from the specified address value
        /// </summary>
        /// <param name="address">An address to define the NPI from</param>
        /// <returns>Defined NPI value</returns>
        AddressNPI GetNpi(string address)
        {
            // The checks below run in order, and the first match decides the result.
            var result = AddressNPI.Unknown;

            //Unkown if null or empty
            if (String.IsNullOrEmpty(address)) return result;

            // NPI is "ISDN" when the address starts with "+"
            if (address.StartsWith("+")) return AddressNPI.ISDN;

            // Network addresses are not treated as ISDN
            if (address.Length <= 5) return AddressNPI.Unknown;

            // NPI is "unknown" if at least one of the address symbols is not a digit
            for (int i = 0; i < address.Length; i++) if (!Char.IsDigit(address, i)) return AddressNPI.Unknown;

            // NPI is "ISDN" if all of the address symbols are digits
            result = AddressNPI.ISDN;

            return result;
        }
        #endregion

        /// <summary>
        /// Returns string representation of the SmeAddress
        /// </summary>
        /// <returns>ToString</returns>
        public override string ToString()
        {
            // Returns null only when Address was set to null through the setter or the
            // three-argument constructor; the parameterless constructor starts it as empty.
            if (Address != null) return this.Address; return null;
        }
    }
}
