using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Solsanex.SMPP;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;
using Xunit;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;
using X509KeyStorageFlags = System.Security.Cryptography.X509Certificates.X509KeyStorageFlags;

namespace Solsanex.Tests.SMPP
{
    public class TlsProxyTests : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private SmppServer server;

        public void Dispose()
        {
            // Stop is awaited with a time limit so that a stuck server cannot hang the test run.
            server?.Stop().Wait(Wait);
        }

        private static X509Certificate2 SelfSignedCertificate()
        {
            var random = new SecureRandom();
            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(random, 1024));
            var pair = keys.GenerateKeyPair();

            var name = new X509Name("CN=localhost");
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.One);
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            // Validity starts a day back so that a small clock difference cannot make the
            // certificate not yet valid.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(pair.Public);
            // Issuer and subject are the same name, and the certificate is signed with its own
            // key: self-signed.
            var cert = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));

            // Going through PKCS#12 gives an X509Certificate2 that carries the private key, which
            // a TLS server needs.
            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("key", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(cert) });
            using (var pfx = new MemoryStream())
            {
                store.Save(pfx, "test".ToCharArray(), random);
                return new X509Certificate2(pfx.ToArray(), "test", X509KeyStorageFlags.Exportable);
            }
        }

        [Fact]
        public async Task TlsBindWithSelfSignedCertificate()
        {
            var certificate = SelfSignedCertificate();
            var options = new SmppServerConnectionOptions { ServerCertificate = certificate, ClientCertificateRequired = false, Ssl = new SslConnectionOptions { EnabledSslProtocols = SslProtocols.Tls12 } };
            // Port 0 lets the system choose a free port; server.EndPoint gives the port actually
            // in use.
            server = new SmppServer(new IPEndPoint(IPAddress.Loopback, 0), options);
            var failed = new TaskCompletionSource<SmppServerClient>();
            server.evClientDisconnected += (sender, c) => failed.TrySetResult(c);
            server.Start();

            // with no handler the self-signed certificate is refused, and the server drops the session
            using (var refused = new SmppClient { SslProtocols = SslProtocols.Tls12 })
                Assert.False(await refused.ConnectAsync(server.EndPoint));
            // Waits until the server drops the refused session before checking that no client
            // remains.
            await failed.Task.WithTimeout(Wait);
            Assert.Empty(server.ConnectedClients);

            var local = Solsanex.Tests.MMS.MM7ServerTests.FreeEndPoint();

            using (var client = new SmppClient { ResponseTimeout = Wait })
            {
                // self-signed: refused by the chain check, accepted by its thumbprint
                SslPolicyErrors errors = SslPolicyErrors.None;
                client.CertificateValidation += (sender, args) =>
                {
                    errors = args.SslPolicyErrors;
                    // Only this exact certificate is accepted; any other self-signed certificate
                    // is still refused.
                    args.Accepted = new X509Certificate2(args.Certificate).Thumbprint == certificate.Thumbprint;
                };

                Assert.True(await client.ConnectAsync(new SmppClientConnectionOptions { RemoteEndPoint = server.EndPoint, LocalEndPoint = local, ConnectionTimeout = Wait, Ssl = options.Ssl }));
                var resp = await client.BindAsync("esme", "secret");
                Assert.Equal(local, client.LocalEndPoint);
                Assert.Equal(Wait, client.ConnectionTimeout);

                Assert.Equal(CommandStatus.ESME_ROK, resp.Header.Status);
                // A non-empty error set shows that the handler overrode a failed chain check.
                Assert.NotEqual(SslPolicyErrors.None, errors);
                await client.Disconnect();
            }
        }

        [Fact]
        public async Task ProxyV2HeaderGivesRemoteEndPoint()
        {
            server = new SmppServer(new IPEndPoint(IPAddress.Loopback, 0));
            // Set on connect, before any bytes are read, so the header is parsed ahead of the
            // first PDU.
            server.evClientConnected += (sender, c) => c.ProxyProtocolEnabled = true;
            var bound = new TaskCompletionSource<EndPoint>();
            server.evClientBind += (sender, data) => bound.TrySetResult(((SmppServerClient)sender).RemoteEndPoint);
            server.Start();

            // signature, version 2 PROXY, TCP over IPv4, 12 address bytes: 192.0.2.7:40000 -> 127.0.0.1:2775
            var header = new byte[] { 0x0D, 0x0A, 0x0D, 0x0A, 0x00, 0x0D, 0x0A, 0x51, 0x55, 0x49, 0x54, 0x0A, 0x21, 0x11, 0x00, 0x0C,
                192, 0, 2, 7, 127, 0, 0, 1, 0x9C, 0x40, 0x0A, 0xD7 };
            // the same with 15 bytes: a 3-byte no-op parameter record after the addresses
            var withRecord = header.Take(15).Concat(new byte[] { 0x0F }).Concat(header.Skip(16)).Concat(new byte[] { 0x04, 0x00, 0x00 }).ToArray();
            var bind = new Bind(ConnectionMode.Transceiver) { SystemId = "esme", Password = "secret" }.Serialize(EncodingMapper.Default);

            foreach (var sent in new[] { header, withRecord })
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                // A fresh completion for each connection, so the second pass cannot see the first
                // result.
                bound = new TaskCompletionSource<EndPoint>();
                socket.Connect(server.EndPoint);
                // The header and the bind go out in one write, and the server has to split them.
                socket.Send(sent.Concat(bind).ToArray());

                // The remote end point comes from the header, not from the loopback peer.
                Assert.Equal(new IPEndPoint(IPAddress.Parse("192.0.2.7"), 40000), await bound.Task.WithTimeout(Wait));
            }
        }
    }
}
