// Stand-in for the licence signature check that the shipped build carried with its public key (Verification.SignatureVerifier).
// No key exists in the sources and none may be made, so it refuses every licence body: the library stays in its trial mode.
using Solsanex.License;

namespace Verification
{
    internal static class SignatureVerifier
    {
        internal static bool Verify(LicenseBody body) => false;
    }
}
