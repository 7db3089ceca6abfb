using System;
using System.IO;
using System.Text;
using LicenseReading;
using Reports;
using Solsanex.MMS;
using Tickets;
using Xunit;

namespace Solsanex.Tests.MMS
{
    public class LicensingTests
    {
        // 'w', a zero date, one body (version 1, data "Licensee = A", a 2-byte signature), in base32.
        private const string WellFormedKey = "O4AAAAAAAAAAAAABAMBACQICAAAA====";

        [Fact]
        public void WithoutLicenceTheStatusIsTrialAndAnUnsignedLicenceIsRefused()
        {
            // This is checked again at the end: refused licences leave the trial status in place.
            Assert.EndsWith("Trial version.", LicenseManager.Status);

            // The key parses into exactly one body, so the refusals below are not format failures.
            Assert.Single(new LicenseReader().ReadEnvelopeFromBase32(WellFormedKey).Body);
            Assert.False(LicenseManager.SetLicense(WellFormedKey));
            // The stream overload must answer like the string one, and arbitrary text is refused
            // too.
            Assert.False(LicenseManager.SetLicense(new MemoryStream(Encoding.UTF8.GetBytes(WellFormedKey))));
            Assert.False(LicenseManager.SetLicense(new MemoryStream(Encoding.UTF8.GetBytes("not a licence"))));
            Assert.EndsWith("Trial version.", LicenseManager.Status);
        }

        // A Digest challenge with qop auth, given as the parsed parameters.
        internal class Challenge : Ticket
        {
            /// <summary>
            /// The Ticket setters serve as slots: key holds the realm, section the nonce, path the
            /// opaque value and comment the qop.
            /// </summary>
            public Challenge(string method, string realm, string nonce, string opaque) : base(method)
            {
                SetKey(realm);
                SetSection(nonce);
                SetPath(opaque);
                SetComment("auth");
            }
        }

        [Fact]
        public void CredentialsAnswerTheRfcExamples()
        {
            // RFC 7617 §2: Basic carries base64 of user:password.
            Assert.Equal("QWxhZGRpbjpvcGVuIHNlc2FtZQ==", new Authentication.LicenseInfo("Aladdin", "open sesame").Normalize().GetEncodedValue());

            // RFC 2617 §3.5: realm, nonce, opaque and qop of the example challenge.
            var challenge = new Challenge("GET", "testrealm@host.com", "dcd98b7102dd2f0e8b11d0f600bfb0c093", "5ccc069c403ebaf9f0171e9517f40e41");
            var report = new Report(challenge, new Uri("http://www.nowhere.org/dir/index.html"),
                "Mufasa", "Circle Of Life", "0a4f113b");

            // Each Normalize raises the nonce count: the first answer has nc=00000001 and the
            // second nc=00000002, with a different response hash.
            string first = report.Normalize().GetEncodedValue();
            Assert.Contains("response=\"6629fae49393a05397450978507c4ef1\"", first);
            Assert.Contains("nc=00000001", first);
            Assert.Contains("uri=\"/dir/index.html\"", first);

            string second = report.Normalize().GetEncodedValue();
            Assert.Contains("nc=00000002", second);
            Assert.DoesNotContain("6629fae49393a05397450978507c4ef1", second);
        }
    }
}
