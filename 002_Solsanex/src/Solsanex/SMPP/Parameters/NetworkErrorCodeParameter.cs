/*
 * Builds or parses a three-byte network error option: a network type byte followed by a 16-bit
 * code taken from a decimal string. The static helpers only fix the type byte to 1, 2 or 3.
 */
using System.Diagnostics.CodeAnalysis;
using Solsanex.SMPP.Buffers;
using Serialization;

namespace Solsanex.SMPP.Parameters
{
    public class NetworkErrorCodeParameter : TLV
    {
        public byte NetworkType { get; }
        public string ErrorCode { get; }

        public static NetworkErrorCodeParameter ANSI136(string errorCode)
        {
            return new NetworkErrorCodeParameter(1, errorCode);
        }

        public static NetworkErrorCodeParameter IS95(string errorCode)
        {
            return new NetworkErrorCodeParameter(2, errorCode);
        }

        public static NetworkErrorCodeParameter GSM(string errorCode)
        {
            return new NetworkErrorCodeParameter(3, errorCode);
        }

        public NetworkErrorCodeParameter(byte networkType, string errorCode)
        {
            NetworkType = networkType;
            ErrorCode = errorCode;
            TagValue = OptionalTags.NetworkErrorCode;
            Value = new byte[3];
            Value[0] = networkType;
            ushort code = 0;
            // A null, empty or non-numeric string, or one above 65535, leaves code at 0, so "abc"
            // and "70000" both encode as zero.
            if (!string.IsNullOrEmpty(errorCode))
            {
                ushort.TryParse(errorCode, out code);
            }
            PduWriter.PutUInt16(code, Value, 1);
        }

        internal NetworkErrorCodeParameter(byte[] data)
        {
            TagValue = OptionalTags.NetworkErrorCode;
            Value = data;
            NetworkType = data.Length > 0 ? data[0] : (byte)0;
            // Data shorter than three bytes yields a null code, and empty data also yields type 0;
            // parsing turns "0042" back into "42".
            ErrorCode = data.Length > 2 ? BinaryBufferReader.ReadUInt16At(data, 1).ToString() : null;
        }
    }
}
