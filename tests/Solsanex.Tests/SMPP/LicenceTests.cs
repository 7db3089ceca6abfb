using System.IO;
using System.Text;
using Solsanex.SMPP;
using Xunit;

namespace Solsanex.Tests.SMPP
{
    public class LicenceTests
    {
        // 'w', a zero date, one chunk of the signed type 12 (record "licensee = A", a 2-byte signature), in base32.
        private const string UnsignedLicence = "O4AAAAAAAAAAAAAMAMBACQICAAAA====";

        [Fact]
        public void WithoutLicenceTheStatusIsTrialAndAnUnsignedLicenceIsRefused()
        {
            Assert.EndsWith("Trial version.", LicenseInfo.Status);

            Assert.False(LicenseInfo.SetLicense(new MemoryStream(Encoding.UTF8.GetBytes(UnsignedLicence))));
            Assert.False(LicenseInfo.SetLicense(new MemoryStream(Encoding.UTF8.GetBytes("not a licence"))));
            Assert.False(LicenseInfo.SetLicense(new MemoryStream()));
            Assert.EndsWith("Trial version.", LicenseInfo.Status);
        }
    }
}
