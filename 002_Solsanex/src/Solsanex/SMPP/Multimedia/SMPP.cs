/*
 * Defines plain data types for MMS delivery and notification messages, an immutable snapshot of
 * message-rate metrics, Encoding extensions that test whether text or bytes convert without loss,
 * option classes for client and server SMPP connections with optional SSL, and an exception type
 * carrying an SMPP request and its generic_nack. The types share no state; the option classes set
 * their defaults in constructors that chain to the base SmppConnectionOptions constructor.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Solsanex.SMPP.Metrics;
using System.Net.Sockets;
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Net.Security;
using Solsanex.SMPP.Encodings;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Utilities;
using Solsanex.SMPP.Protocol;
using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP.Multimedia
{
    public class MMSDelivery : MMSMessage
    {
        public string MessageId { get; set; }

        public string To { get; set; }

        public DateTime Date { get; set; }

        public MMSStatus Status { get; set; }
    }
}

namespace Solsanex.SMPP.Multimedia
{
    public abstract class MMSMessage
    {
        /// <summary>
        /// Each read returns a new Version(1, 0). The property is virtual so a derived message can
        /// report another version, though none of the classes here overrides it.
        /// </summary>
        public virtual Version Version
        {
            get
            {
                return new Version(1, 0);
            }
        }
    }
}

namespace Solsanex.SMPP.Multimedia
{
    public class MMSNotification : MMSMessage
    {
        public string TransactionId { get; set; }

        public string From { get; set; }

        public string Subject { get; set; }

        public int MessageSize { get; set; }

        /// <summary>
        /// Nullable, so null is a third state distinct from an explicit true or false.
        /// </summary>
        public bool? DeliveryReport { get; set; }

        public MMSMessageClass MessageClass { get; set; }

        public TimeSpan Expiry { get; set; }

        public string ContentLocation { get; set; }
    }
}

namespace Solsanex.SMPP.Multimedia
{
    public class ReplyCharging
    {
        public ReplyChargingTypes Type { get; set; }

        public string ID { get; set; }

        public string Size { get; set; }

        public TimeSpan Deadline { get; set; }
    }
}

namespace Solsanex.SMPP.Metrics
{
    /// <summary>
    /// All three values are fixed in the constructor and exposed read-only, so the snapshot does
    /// not change after it is created.
    /// </summary>
    public class SmppMessageMetricsSnapshot : ISmppMessageMetrics, ISmppMetric
    {
        private readonly Int64 _total;
        private readonly Double _perSecond;
        private readonly Double _avgPerSecond;

        public SmppMessageMetricsSnapshot(Int64 total, Double perSecond, Double avgPerSecond)
        {
            _total = total;
            _perSecond = perSecond;
            _avgPerSecond = avgPerSecond;
        }

        public long Total
        {
            get { return _total; }
        }

        public double PerSecond
        {
            get { return _perSecond; }
        }

        public double AvgPerSecond
        {
            get { return _avgPerSecond; }
        }
        
        /// <summary>
        /// Only Total and AvgPerSecond go into the format string; PerSecond is not shown.
        /// </summary>
        public override string ToString()
        {
            return string.Format(LoggerStrings.MessageTotalPerSecondMetrics, Total, AvgPerSecond);
        }

        /// <summary>
        /// Throws NotSupportedException, since a snapshot's values cannot be cleared after
        /// construction.
        /// </summary>
        public void Reset()
        {
            throw new NotSupportedException();
        }

        public ISmppMessageMetrics Snapshot()
        {
            // Throws NotSupportedException rather than returning a copy of itself.
            throw new NotSupportedException();
        }
    }
}

namespace Solsanex.SMPP.Encodings
{
    public static class EncodingExtensions
    {
        public static bool CanBeEncoded(this Encoding encoding, string text)
        {
            try
            {
                // Setting the fallback properties on a read-only instance such as Encoding.UTF8
                // throws InvalidOperationException, so the fallbacks are set on a writable clone,
                // which also leaves the caller's encoding unchanged.
                encoding = (Encoding)encoding.Clone();
                encoding.EncoderFallback = EncoderFallback.ExceptionFallback;
                encoding.DecoderFallback = DecoderFallback.ExceptionFallback;
                // With the exception fallback, an unmappable character throws instead of being
                // replaced; for example, ASCII given "é" throws here and the method returns false,
                // whereas the default replacement fallback would emit '?' and return true.
                encoding.GetBytes(text);
                return true;
            }
            catch (EncoderFallbackException)
            {
                return false;
            }
        }

        public static bool CanBeDecoded(this Encoding encoding, byte[] data)
        {
            try
            {
                // The same clone-then-configure step as CanBeEncoded; here the decoder fallback is
                // what matters, making invalid byte sequences throw DecoderFallbackException.
                encoding = (Encoding)encoding.Clone();
                encoding.EncoderFallback = EncoderFallback.ExceptionFallback;
                encoding.DecoderFallback = DecoderFallback.ExceptionFallback;
                encoding.GetString(data);
                return true;
            }
            catch (EncoderFallbackException)
            {
                return false;
            }
            catch (DecoderFallbackException)
            {
                return false;
            }
        }
    }
}

namespace Solsanex.SMPP.Common
{
    public class SmppConnectionOptions
    {
        public SmppConnectionOptions()
        {
            // Connections default to a 20-second timeout unless the caller sets another value.
            ConnectionTimeout = TimeSpan.FromSeconds(20);
        }

        public TimeSpan ConnectionTimeout { get; set; }

        public bool SinglePDUinTCPPacket { get; set; }

        public SslConnectionOptions Ssl { get; set; }
    }

    public class SmppServerConnectionOptions : SmppConnectionOptions
    {
        public SmppServerConnectionOptions() : base()
        {
            // Server connections require a client certificate by default; set this to false to
            // accept clients without one.
            ClientCertificateRequired = true;
        }

        public X509Certificate ServerCertificate { get; set; }

        public bool ClientCertificateRequired { get; set; }

        internal Func<Socket, Task<ValidationResult>> ValidateClient { get; set; }
    }

    public class SmppClientConnectionOptions : SmppConnectionOptions
    {
        public SmppClientConnectionOptions()
            : base()
        {
            // Starts as an empty collection rather than null, so callers can add certificates
            // directly.
            ClientCertificates = new X509CertificateCollection();
        }

        public EndPoint LocalEndPoint { get; set; }

        public EndPoint RemoteEndPoint { get; set; }

        public X509CertificateCollection ClientCertificates { get; set; }

        public int? ReceiveBufferSize { get; set; }

        public int? SendBufferSize { get; set; }

        internal Func<Task<ValidationResult>> Validate { get; set; }
    }

    public class SslConnectionOptions
    {
        public SslConnectionOptions()
        {
            // SslProtocols.None lets the operating system choose the protocol versions instead of
            // pinning specific ones.
            EnabledSslProtocols = SslProtocols.None;
        }

        public SslProtocols EnabledSslProtocols { get; set; }

        public bool CheckCertificateRevocation { get; set; }

        /// <summary>
        /// A public field rather than a property, so it can be assigned directly and stays null
        /// until set.
        /// </summary>
        public RemoteCertificateValidationCallback ValidateCertificate;
    }
}

namespace Solsanex.SMPP.Common
{
    public class GenericNackSmppException : SmppException
    {
        private readonly SmppRequest _request;
        private readonly GenericNack _response;

        public SmppRequest Request
        {
            get { return _request; }
        }

        public GenericNack Response
        {
            get { return _response; }
        }
    }
}
