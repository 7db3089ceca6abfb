using System.IO;
using Licensing;

namespace Solsanex.MMS
{
    /// <summary>
    /// Abstract class for license manager implementation in the MM7 library.
    /// </summary>
    public abstract class LicenseManager
    {
        /// <summary>
        /// Null means no license is loaded. IsLicenseMissing and GetLicense both read this field.
        /// </summary>
        internal static LicenseManager CurrentLicense;

        /// <summary>
        /// The license status.
        /// </summary>
        public static string Status
        {
            get
            {
                // The cast throws InvalidCastException if the status builder returns anything
                // other than a string, while a null result passes through as null.
                return (string)ReadLicenseContent();
            }
        }

        /// <summary>
        /// Sets the license to use.
        /// </summary>
        /// <param name="stream">The input stream containing the license data.</param>
        /// <returns>True in case of successful license activation. Otherwise false.</returns>
        public static bool SetLicense(Stream stream)
        {
            return LoadLicenseFromStream(stream);
        }

        /// <summary>
        /// Sets the license to use.
        /// </summary>
        /// <param name="licenseContent">The string containing the license data.</param>
        /// <returns>True in case of successful license activation. Otherwise false.</returns>
        public static bool SetLicense(string licenseContent)
        {
            return LoadLicenseFromString(licenseContent);
        }

        internal static object ReadLicenseContent()
        {
            return LicenseGuard.BuildStatusMessage();
        }

        internal static bool IsLicenseMissing()
        {
            return CurrentLicense == null;
        }

        internal static LicenseManager GetLicense()
        {
            return CurrentLicense;
        }

        /// <summary>
        /// Takes object, so the stream reaches the guard untyped. SetLicense(Stream) returns
        /// exactly this result.
        /// </summary>
        internal static bool LoadLicenseFromStream(object input)
        {
            return LicenseGuard.ReadLicenseStream(input);
        }

        /// <summary>
        /// SetLicense(string) returns this key check's result unchanged.
        /// </summary>
        internal static bool LoadLicenseFromString(object input)
        {
            return LicenseGuard.ValidateLicenseKey(input);
        }
    }
}
