/*
 * Builds a byte sequence in an in-memory stream by appending big-endian integers, raw bytes and
 * zero-terminated or zero-padded ASCII strings, which callers read back with ToByteArray. Instance
 * writers place an integer's bytes, most significant first, in a small scratch array and then copy
 * them into the stream. Static helpers encode the same big-endian layout into new or
 * caller-supplied arrays without touching any stream.
 */
using System;
using System.IO;
using System.Text;
using Localization;

namespace Solsanex.SMPP.Buffers
{
	internal class PduWriter : IDisposable
	{
		private readonly MemoryStream stream;

		/// <summary>
		/// Scratch space for integer writes; each call fills only its first 2 or 4 bytes and copies
		/// them out before returning, so nothing carries over between calls.
		/// </summary>
		private readonly byte[] buffer;

		public int GetStreamLengthInt32()
		{
			// Convert.ToInt32 throws OverflowException if the stream grows past int.MaxValue
			// bytes.
			return Convert.ToInt32(stream.Length);
		}

		public int GetStreamPositionInt32()
		{
			return Convert.ToInt32(stream.Position);
		}

		public byte[] ToByteArray()
		{
			return stream.ToArray();
		}

		public void WriteByte(byte value)
		{
			stream.WriteByte(value);
		}

		public void WriteInt16(short value)
		{
			buffer[1] = (byte)value;
			buffer[0] = (byte)(value >> 8);
			stream.Write(buffer, 0, 2);
		}

		public void WriteUInt16(ushort value)
		{
			buffer[1] = (byte)value;
			buffer[0] = (byte)(value >> 8);
			stream.Write(buffer, 0, 2);
		}

		/// <summary>
		/// Most significant byte goes first, so 0x01020304 is written as 01 02 03 04.
		/// </summary>
		public void WriteInt32(int value)
		{
			buffer[3] = (byte)value;
			buffer[2] = (byte)(value >> 8);
			buffer[1] = (byte)(value >> 16);
			buffer[0] = (byte)(value >> 24);
			stream.Write(buffer, 0, 4);
		}

		public void WriteUInt32(uint value)
		{
			buffer[3] = (byte)value;
			buffer[2] = (byte)(value >> 8);
			buffer[1] = (byte)(value >> 16);
			buffer[0] = (byte)(value >> 24);
			stream.Write(buffer, 0, 4);
		}

		public static byte[] CreateInt32Buffer(int value)
		{
			return new byte[4];
		}

		internal void WriteBytes(byte[] data)
		{
			stream.Write(data, 0, data.Length);
		}

		public void WriteAscii(string value)
		{
			WriteString(value, Encoding.ASCII);
		}

		/// <summary>
		/// Null is treated as an empty string, so at least the terminating zero byte is always
		/// written.
		/// </summary>
		public void WriteString(string value, Encoding encoding)
		{
			if (value == null)
			{
				value = string.Empty;
			}
			WriteBytes(encoding.GetBytes(value));
			WriteByte(0);
		}

		public void WriteFixedString(string value, int length)
		{
			if (string.IsNullOrEmpty(value))
			{
				value = string.Empty + Convert.ToChar(0).ToString();
			}
			else
			{
				// Text must be shorter than length to leave room for the terminator; the result is
				// exactly length bytes, e.g. "AB" with length 5 gives 41 42 00 00 00, while null
				// or empty input writes a single zero byte whatever length is.
				if (value.Length >= length)
				{
					throw new ArgumentOutOfRangeException(StringTable.ejz(6240), StringTable.ejz(6246));
				}
				for (int index = value.Length; index < length - 1; index++)
				{
					value += Convert.ToChar(0).ToString();
				}
				value += Convert.ToChar(0).ToString();
			}
			byte[] bytes = Encoding.ASCII.GetBytes(value);
			stream.Write(bytes, 0, bytes.Length);
		}

		public void Dispose()
		{
			stream.Dispose();
		}

		/// <summary>
		/// Target must be a byte[] with room at offset and offset+1, or the cast or indexing
		/// throws.
		/// </summary>
		public static void PutUInt16(ushort value, object target, int offset)
		{
			((byte[])target)[1 + offset] = (byte)value;
			((byte[])target)[offset] = (byte)(value >> 8);
		}

		internal static byte[] GetBytesUInt16(ushort value)
		{
			byte[] result = new byte[2];
			PutUInt16(value, result, 0);
			return result;
		}

		internal static byte[] GetBytesBoolean(bool value)
		{
			byte[] result = new byte[1];
			result[0] = ((!value) ? ((byte)0) : ((byte)1));
			return result;
		}

		public static byte[] GetBytesInt32(int value)
		{
			byte[] result = new byte[4];
			PutInt32(value, result, 0);
			return result;
		}

		/// <summary>
		/// Uses the same big-endian order as WriteInt32, filling offset through offset+3.
		/// </summary>
		public static void PutInt32(int value, object target, int offset)
		{
			((byte[])target)[3 + offset] = (byte)value;
			((byte[])target)[2 + offset] = (byte)(value >> 8);
			((byte[])target)[1 + offset] = (byte)(value >> 16);
			((byte[])target)[offset] = (byte)(value >> 24);
		}

		public static byte[] GetBytesUInt32(uint value)
		{
			byte[] result = new byte[4];
			PutUInt32(value, result, 0);
			return result;
		}

		internal static byte[] GetBytesByte(byte value)
		{
			byte[] result = new byte[1];
			result[0] = value;
			return result;
		}

		public static void PutUInt32(uint value, object target, int offset)
		{
			((byte[])target)[3 + offset] = (byte)value;
			((byte[])target)[2 + offset] = (byte)(value >> 8);
			((byte[])target)[1 + offset] = (byte)(value >> 16);
			((byte[])target)[offset] = (byte)(value >> 24);
		}

		/// <summary>
		/// A zero byte is appended only when the encoded text does not already end in one, so "AB"
		/// becomes 41 42 00 and an empty string yields one zero byte.
		/// </summary>
		internal static byte[] EncodeCString(object text, object encoding)
		{
			byte[] bytes = ((Encoding)encoding).GetBytes((string)text);
			if (bytes.Length == 0 || bytes[bytes.Length - 1] != 0)
			{
				Array.Resize(ref bytes, bytes.Length + 1);
				bytes[bytes.Length - 1] = 0;
			}
			return bytes;
		}

		public PduWriter()
		{
			// 300 is only the initial capacity; the stream grows as needed.
			stream = new MemoryStream(300);
			buffer = new byte[16];
		}
	}
}
