/*
 * Checks an RSA signature with SHA-1 over a chunk's data against the public key of a certificate,
 * and returns false for any chunk type it does not handle.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Localization;

namespace App.Signing
{
    /// <summary>
    /// Digital signature checks.
    /// </summary>
    internal partial class SignatureVerifier
    {
        /// <summary>
        /// Verify digital signature.
        /// </summary>
        /// <exception cref="ArgumentException"></exception>
        public static bool VerifySignature(object chunk)
        {
            bool result = false;
            // Only a chunk whose efp() returns 12 is checked. Any other value leaves result false.
            switch (((bg.Chunk)chunk).efp())
            {
                case 12:
                    X509Certificate2 cert = (X509Certificate2)edl();
                    // The public key is cast to the CSP provider and disposed after the check.
                    using (RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)cert.PublicKey.Key)
                    {
                        if (rsa == null)
                            throw new ArgumentException(GetMessageText(14094), GetMessageText(14146));

                        // VerifyData takes the signed bytes from efr() and the signature from
                        // eft().
                        result = rsa.VerifyData(((bg.Chunk)chunk).efr(), CryptoConfig.MapNameToOID("SHA1"), ((bg.Chunk)chunk).eft());
                    }

                    break;
            }
            return result;
        }

        internal static string GetMessageText(int id)
        {
            return StringTable.ejz(id);
        }
    }
}
