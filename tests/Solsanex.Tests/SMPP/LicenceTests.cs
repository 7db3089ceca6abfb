using System;
using System.IO;
using System.Reflection;
using System.Text;
using Solsanex.SMPP;
using Xunit;

namespace Solsanex.Tests.SMPP
{
    public class LicenceTests
    {
        // 'w', a zero date, one chunk of the signed type 12 (record "licensee = A", a 2-byte signature), in base32.
        private const string UnsignedLicence = "O4AAAAAAAAAAAAAMAMBACQICAAAA====";

        // The check that LicenseInfo hands on to, reached behind LicenseInfo's refusing licence provider.
        private static object Checker(string method, params object[] args)
        {
            return typeof(SmppClient).Assembly.GetType("Solsanex.SMPP.Checks.LicenseChecker")
                .GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        [Fact]
        public void WithoutLicenceTheStatusIsTrialAndAnUnsignedLicenceIsRefused()
        {
            Assert.EndsWith("Trial version.", (string)Checker("GetLicenseStatusText"));

            Assert.False((bool)Checker("ParseLicenseStream", new MemoryStream(Encoding.UTF8.GetBytes(UnsignedLicence))));
            Assert.False((bool)Checker("ParseLicenseStream", new MemoryStream(Encoding.UTF8.GetBytes("not a licence"))));
            Assert.False((bool)Checker("ParseLicenseStream", new MemoryStream()));
            Assert.EndsWith("Trial version.", (string)Checker("GetLicenseStatusText"));
        }
    }
}
