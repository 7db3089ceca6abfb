// Stand-ins for the obfuscator's licence helpers that the shipped build carried and the sources call (Solsanex.SMPP.LicenseInfo,
// App.Signing.SignatureVerifier). No licence is ever accepted: the library runs in its trial mode (the trial suffix on messages).
// - TpEHTVyq7uLfEQkPkvI: LicenseInfo's calls, passed on to LicenseChecker (status text, parse a licence stream).
// - SmppLicenseProvider: the System.ComponentModel provider named on LicenseInfo, whose static constructor calls
//   LicenseManager.Validate. It refuses (no licence), so that check stays in force: LicenseInfo's type initializer throws a
//   LicenseException, and its status and SetLicense are reached only behind it (LicenseChecker).
// - SignatureVerifier.edl(): the public key of the licence signatures. None exists and none is made, so it throws, and
//   LicenseChecker refuses the licence (its parse catches the error and returns false).
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using Solsanex.SMPP.Checks;

namespace rv1WAxyN8kZlO9u2mQu
{
    internal static class TpEHTVyq7uLfEQkPkvI
    {
        internal static string AcyI6NUPTK() => LicenseChecker.GetLicenseStatusText();

        internal static bool FiyIC6SphC(Stream stream) => LicenseChecker.ParseLicenseStream(stream);
    }
}

namespace qgxYdkeVJknOJS6nmKT
{
    internal class SmppLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) => null;
    }
}

namespace App.Signing
{
    internal partial class SignatureVerifier
    {
        internal static object edl() => throw new CryptographicException("No licence key in this build.");
    }
}
