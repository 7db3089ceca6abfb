using System;
using System.Runtime.CompilerServices;
using System.Resources;

namespace Solsanex.SMPP
{
    /// <summary>
    /// The exception that is thrown when there is an error in license checkup.
    /// </summary>
    public class LicenseException : Exception
    {
        private static LicenseException s_instance = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message to be associated with exception</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseException(string message) : base(message)
        {
            // Every construction runs the license check, so creating this exception can itself
            // throw before the caller receives it.
            CheckLicense();
        }

        /// <summary>
        /// NoInlining keeps the check in its own call frame rather than merged into callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CheckLicense()
        {
            Diagnostics2.Bootstrap.Verify();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsMissing()
        {
            // True while no stored license error is held; GetInstance then returns null.
            return s_instance == null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static LicenseException GetInstance()
        {
            return s_instance;
        }
    }
}
