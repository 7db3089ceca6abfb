using System;
using System.IO;
using System.Net;
using Localization;
using Serialization;

namespace Endpoints
{
    /// <summary>
    /// Reads the header that announces the original endpoints of a forwarded connection.
    /// </summary>
    internal sealed class EndpointParser
    {
        /// <summary>
        /// Parses the text form of the header into an <see cref="EndpointInfo"/>.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        internal static EndpointInfo ParseEndpointLine(BinaryBufferReader reader)
        {
            // Fewer than 8 available bytes is treated as no header, so null is returned and
            // nothing is thrown.
            if (reader.Length < 8)
            {
                return null;
            }

            // A missing signature also returns null, so input without a header is not an error.
            if (!reader.MatchesBufferAtPosition(ProxySignatures.TextHeader.Prefix))
            {
                return null;
            }

            string line = reader.ReadLine();
            if (string.IsNullOrEmpty(line))
            {
                throw new InvalidDataException(LookupString(6914));
            }

            // StringSplitOptions.None keeps empty fields, so a doubled space shifts the later
            // fields and they then fail to parse.
            string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.None);

            if (parts.Length < 2 || string.IsNullOrEmpty(parts[1]))
            {
                throw new InvalidDataException(LookupString(7014));
            }

            // A second field that is present but not one of the two accepted values is reported as
            // unsupported rather than malformed.
            if (parts[1] != LookupString(7178) && parts[1] != LookupString(7190))
            {
                throw new NotSupportedException(LookupString(7202));
            }

            // Checked after the second field, so an unsupported value fails first; fields 2 to 5
            // hold the two addresses and two ports.
            if (parts.Length < 6)
            {
                throw new InvalidDataException(LookupString(7382));
            }

            IPEndPoint localEndPoint = ParseLocalEndPoint(parts);
            IPEndPoint remoteEndPoint = ParseRemoteEndPoint(parts);

            EndpointInfo info = new EndpointInfo();
            // The text form carries no version number, so it is always reported as version 1.
            info.Version = 1;
            info.LocalEndPoint = localEndPoint;
            info.RemoteEndPoint = remoteEndPoint;
            return info;
        }

        /// <summary>
        /// Builds an <see cref="IPEndPoint"/> from the third and fifth fields of the text header.
        /// </summary>
        /// <param name="parts"></param>
        /// <returns></returns>
        private static IPEndPoint ParseLocalEndPoint(string[] parts)
        {
            IPAddress address;
            if (!IPAddress.TryParse(parts[2], out address))
            {
                throw new InvalidDataException(LookupString(7496));
            }

            int port;
            if (!int.TryParse(parts[4], out port))
            {
                throw new InvalidDataException(LookupString(7634));
            }

            // check for port range
            if (port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort)
            {
                throw new InvalidDataException(string.Format(LookupString(7760), IPEndPoint.MinPort, IPEndPoint.MaxPort));
            }

            return new IPEndPoint(address, port);
        }

        /// <summary>
        /// Builds an <see cref="IPEndPoint"/> from the fourth and sixth fields of the text header.
        /// </summary>
        /// <param name="parts"></param>
        /// <returns></returns>
        private static IPEndPoint ParseRemoteEndPoint(string[] parts)
        {
            IPAddress address;
            if (!IPAddress.TryParse(parts[3], out address))
            {
                throw new InvalidDataException(LookupString(7944));
            }

            int port;
            if (!int.TryParse(parts[5], out port))
            {
                throw new InvalidDataException(LookupString(8092));
            }

            // check for port range
            if (port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort)
            {
                throw new InvalidDataException(string.Format(LookupString(7760), IPEndPoint.MinPort, IPEndPoint.MaxPort));
            }

            return new IPEndPoint(address, port);
        }

        /// <summary>
        /// Parses the binary form of the header into an <see cref="EndpointInfo"/>.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        internal static EndpointInfo ParseEndpointInfo(BinaryBufferReader reader)
        {
            // Both the length check and the signature check return null, so a missing header is
            // never an error.
            if (reader.Length < 16 || !reader.MatchesBufferAtPosition(ProxySignatures.BinaryHeader.Signature))
            {
                return null;
            }

            // The signature has to be skipped first, or the version byte would be read from inside
            // it.
            reader.Skip(ProxySignatures.BinaryHeader.Signature.Length);

            // version in the high nibble, command in the low nibble
            byte value = reader.ReadByte();
            // For example, a byte of 0x21 gives version 2 and command 1.
            byte version = BinaryBufferReader.GetHighNibble(value);
            if (version != 2)
            {
                throw new InvalidDataException(string.Format(LookupString(8228), version));
            }

            byte command = BinaryBufferReader.GetLowNibble(value);
            // Only commands 0 and 1 are accepted; any other value is treated as malformed.
            if (command != 0 && command != 1)
            {
                throw new InvalidDataException(string.Format(LookupString(8406), command));
            }

            // address family in the high nibble, transport in the low nibble
            value = reader.ReadByte();
            byte family = BinaryBufferReader.GetHighNibble(value);
            // Values above 3 are malformed, while 3 is recognised but unsupported; keep this order
            // so each case throws the right exception type.
            if (family > 3)
            {
                throw new InvalidDataException(string.Format(LookupString(8636), family));
            }

            if (family == 3)
            {
                throw new NotSupportedException(LookupString(8792));
            }

            byte transport = BinaryBufferReader.GetLowNibble(value);
            // Same split as the family check: values above 2 are malformed and 2 is unsupported.
            if (transport > 2)
            {
                throw new InvalidDataException(string.Format(LookupString(8922), transport));
            }

            if (transport == 2)
            {
                throw new NotSupportedException(LookupString(9086));
            }

            // The two-byte field is the length of the rest of the header; what the addresses
            // below leave of it (further parameters, or all of it) is skipped at the end.
            int length = reader.ReadUInt16();
            int end = reader.Position + length;

            EndPoint localEndPoint = null;
            EndPoint remoteEndPoint = null;

            // With command 0, or with family 0 or transport 0, the endpoints stay null but the
            // version is still returned.
            if (command == 1)
            {
                if (family == 1 && transport == 1)
                {
                    // two 4 byte addresses and two 2 byte port numbers
                    if (reader.Remaining < 12)
                    {
                        throw new InvalidDataException(LookupString(9230));
                    }

                    // Both addresses come before both ports, so the read order must stay as it is.
                    IPAddress localAddress = reader.ReadIPv4Address();
                    IPAddress remoteAddress = reader.ReadIPv4Address();
                    ushort localPort = reader.ReadUInt16();
                    ushort remotePort = reader.ReadUInt16();

                    localEndPoint = new IPEndPoint(localAddress, localPort);
                    remoteEndPoint = new IPEndPoint(remoteAddress, remotePort);
                }
                else if (family == 2 && transport == 1)
                {
                    // two 16 byte addresses and two 2 byte port numbers
                    if (reader.Remaining < 36)
                    {
                        throw new InvalidDataException(LookupString(9364));
                    }

                    IPAddress localAddress = reader.ReadIPv6Address();
                    IPAddress remoteAddress = reader.ReadIPv6Address();
                    ushort localPort = reader.ReadUInt16();
                    ushort remotePort = reader.ReadUInt16();

                    localEndPoint = new IPEndPoint(localAddress, localPort);
                    remoteEndPoint = new IPEndPoint(remoteAddress, remotePort);
                }
            }

            reader.Skip(end - reader.Position);

            EndpointInfo info = new EndpointInfo();
            info.Version = version;
            info.LocalEndPoint = localEndPoint;
            info.RemoteEndPoint = remoteEndPoint;
            return info;
        }

        private static string LookupString(int id)
        {
            return StringTable.ejz(id);
        }

        /// <summary>
        /// The header version and the endpoints it announces.
        /// </summary>
        public sealed class EndpointInfo
        {
            public byte Version { get; set; }

            public EndPoint LocalEndPoint { get; set; }

            public EndPoint RemoteEndPoint { get; set; }

            public override string ToString()
            {
                return string.Format(LookupString(15760), Version, LocalEndPoint, RemoteEndPoint);
            }
        }

        public static class ProxySignatures
        {
            public abstract class TextHeader
            {
                // The PROXY protocol v1 prefix "PROXY ".
                public static byte[] Prefix = { 0x50, 0x52, 0x4F, 0x58, 0x59, 0x20 };
            }

            public abstract class BinaryHeader
            {
                // The PROXY protocol v2 signature.
                public static byte[] Signature = { 0x0D, 0x0A, 0x0D, 0x0A, 0x00, 0x0D, 0x0A, 0x51, 0x55, 0x49, 0x54, 0x0A };
            }
        }
    }
}
