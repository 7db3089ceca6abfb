/*
 * Holds a parsed license: its issue date and the list of bodies, which LicenseReader fills by
 * appending to the read-only Body list.
 */
namespace Solsanex.License
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    public class LicenseEnvelope
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime date;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly List<LicenseBody> body;

        /// <summary>
		/// Gets or sets a date when the license is issued.
		/// </summary>
		public DateTime Date { get => date; set { date = value; } }

        public List<LicenseBody> Body { get => body; }

        public LicenseEnvelope()
        {
            // UtcNow is only a default; LicenseReader overwrites it with the stored date.
            Date = DateTime.UtcNow;

            body = new List<LicenseBody>();
        }
    }
}
