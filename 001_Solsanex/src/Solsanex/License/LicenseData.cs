namespace Solsanex.License
{
    using System;

    /// <summary>
    /// The values of one licence body; LicenseReader.ReadLicenseData fills one property per tag of
    /// Fields.
    /// </summary>
    public class LicenseData
    {
        public string Licensee { get; set; }

        public string Email { get; set; }

        public string PurchaseId { get; set; }

        public DateTime? PurchaseDate { get; set; }

        public DateTime? ValidTill { get; set; }

        /// <summary>
        /// Set only on an evaluation licence.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        public string ProductName { get; set; }

        public string ProductId { get; set; }
    }
}
