using System;

namespace bf
{
    /// <summary>
    /// A licence record, filled by BinaryDataReader.DeserializeRecord. Its field numbers are those
    /// of 001's Solsanex.License.Fields: 2 licensee, 6 valid till (build expiry), 7 expiration date
    /// (evaluation expiry), which gives eel(), eet() and eev().
    /// </summary>
    internal class LicenseInfo
    {
        public string Source { get; set; }

        public string Description { get; set; }

        public string Identifier { get; set; }

        public DateTime? IssueDate { get; set; }

        public DateTime? ValidFrom { get; set; }

        public DateTime? ValidTo { get; set; }

        public string Author { get; set; }

        public string Title { get; set; }

        public DateTime? eev()
        {
            return ValidTo;
        }

        public DateTime? eet()
        {
            return ValidFrom;
        }

        public string eel()
        {
            return Source;
        }
    }
}
