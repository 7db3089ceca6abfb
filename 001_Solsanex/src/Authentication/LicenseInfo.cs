/*
 * Stores a license key built either by Base64-encoding "user:password" or by formatting an object
 * into a string-table template; the other members read the key or table strings.
 */
using Resources3;
using System;
using System.Text;

namespace Authentication
{
    internal class LicenseInfo : LicenseBase
    {
        string key;

        /// <summary>
        /// Used only by Create, which assigns key right after construction.
        /// </summary>
        private LicenseInfo()
        {
        }

        public LicenseInfo(string user, string password)
        {
            string notEncodedKey = user + ":" + password;
            // Encoding.ASCII turns non-ASCII characters into '?' before encoding.
            key = Convert.ToBase64String(Encoding.ASCII.GetBytes(notEncodedKey));
        }

        public static LicenseInfo Create(object s)
        {
            var res = new LicenseInfo();
            res.key = string.Format(StringTable.cvp(29414), s);
            return res;
        }

        public override string GetProductName()
        {
            return StringTable.cvp(1290);
        }

        public override string GetEncodedValue()
        {
            return key;
        }

        public override LicenseBase Normalize()
        {
            return this;
        }

        public override string ToString()
        {
            return string.Format(StringTable.cvp(29396), GetProductName(), key);
        }
    }
}
