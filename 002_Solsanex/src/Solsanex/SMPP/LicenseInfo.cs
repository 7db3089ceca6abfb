/*
 * Exposes the license status text and lets a license be loaded from a stream, with both passed on
 * to an internal handler. SetLicense returns that handler's result as a bool. The static
 * constructor validates through LicenseManager the first time the class is used.
 */
using System.IO;

namespace Solsanex.SMPP
{
    [global::System.ComponentModel.LicenseProvider(typeof(global::qgxYdkeVJknOJS6nmKT.SmppLicenseProvider))]
    public static class LicenseInfo
    {
        public static string Status
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return rv1WAxyN8kZlO9u2mQu.TpEHTVyq7uLfEQkPkvI.AcyI6NUPTK(); }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetLicense(System.IO.Stream stream) {
            return rv1WAxyN8kZlO9u2mQu.TpEHTVyq7uLfEQkPkvI.FiyIC6SphC(stream);
        }

        static LicenseInfo()
        {
            global::System.ComponentModel.LicenseManager.Validate(typeof(LicenseInfo));
        }
    }
}
