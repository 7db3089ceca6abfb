namespace Solsanex.License
{
    using System;
    using System.Diagnostics;

    public class LicenseBody
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int version;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] data;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] signature;

        /// <summary>
        /// Gets or sets a version of the license data format.
        /// </summary>
        public int Version { get => version; set { version = value; } }

        /// <summary>
        /// Gets or sets license data.
        /// </summary>
        public byte[] Data { get => data; set { data = value; } }

        /// <summary>
        /// Gets or sets signature for this license data.
        /// </summary>
        public byte[] Signature { get => signature; set { signature = value; } }

        /// <summary>
        /// Used by the reader, which fills the properties one by one as it parses each record.
        /// </summary>
        public LicenseBody()
        {
        }

        /// <summary>
        /// Stores the arrays as given; the caller keeps whatever references it passed.
        /// </summary>
        public LicenseBody(int version, byte[] data, byte[] signature)
        {
            Version = version;
            Data = data;
            Signature = signature;
        }
    }

    /// <summary>
    /// Tag numbers that precede each value in license data; ReadLicenseData switches on these same
    /// numbers. Numbers 8 and 9 have no field here.
    /// </summary>
    public static class Fields
    {
        public const int Licensee = 2;

        public const int Email = 3;

        public const int Purchase_Id = 4;

        public const int Purchase_Date = 5;

        public const int Valid_Till = 6;

        public const int Expiration_Date = 7;

        public const int ProductName = 10;

        public const int ProductId = 11;
    }
}
