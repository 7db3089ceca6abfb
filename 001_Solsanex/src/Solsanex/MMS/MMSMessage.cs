/*
 * Decodes a binary MMS message from a seekable stream into an MMSMessage that holds a header
 * object and a list of parts. Decode first lets ReadHeaders fill header fields until it meets an
 * unrecognised octet. It then reads a part count and, for each part, two lengths, a content type
 * with parameters, and the raw header and data bytes. Each static Read helper consumes one encoded
 * value and leaves the stream on the next one, and many peek a byte and seek back, so the stream
 * must support Seek, Position and Length.
 */
namespace Solsanex.MMS
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using MM7;

	public class MMSMessage
	{
		private MMSHeader header;

		private List<MMSPart> parts;

		public MMSMessage()
		{
			header = new MMSHeader();
			parts = new List<MMSPart>();
		}

		public MMSHeader Header
		{
			get
			{
				return header;
			}
			set
			{
				header = value;
			}
		}

		public List<MMSPart> Parts
		{
			get
			{
				return parts;
			}
			set
			{
				parts = value;
			}
		}

		public static MMSMessage Decode(Stream stream)
		{
			MMSMessage message = new MMSMessage();
			message.ReadHeaders(stream);
			// The part count comes directly after the headers, because ReadHeaders pushes back the
			// first octet it does not recognise.
			int partCount = ReadUintVarValue(stream);
			for (int i = 0; i < partCount; i++)
			{
				MMSPart part = new MMSPart();
				int headerLength = ReadUintVarValue(stream);
				int dataLength = ReadUintVarValue(stream);
				// Both lengths are checked against the bytes left before any buffer is allocated,
				// so a corrupt length throws InvalidDataException instead of reading past the end;
				// the long cast keeps the sum from overflowing int.
				long remaining = stream.Length - stream.Position;
				if (headerLength < 0 || dataLength < 0 || (long)headerLength + dataLength > remaining)
				{
					throw new InvalidDataException("Part length exceeds the available message data.");
				}
				byte[] headerData = new byte[headerLength];
				byte[] data = new byte[dataLength];
				long start = stream.Position;
				part.ContentType = ReadContentType(stream);
				// Parameters are parsed only while the position lies inside the headerLength
				// window measured from start, and that window already includes the content type.
				while (stream.Position - start < headerLength)
				{
					int field = stream.ReadByte();
					// A set top bit marks a well-known field code, and XOR 128 clears it, so 0x8E
					// becomes 14.
					if (field >= 128)
					{
						field ^= 128;
						if (field == 14)
						{
							part.Parameters.Add(GetParameterName(552), ReadStringValue(stream));
						}
						else if (field == 18)
						{
							// The seconds are added to the 1970 value, and the date is stored as
							// text in a format string taken from the table.
							DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, 0);
							long seconds = ReadLongIntegerValue(stream);
							date = date.AddSeconds(seconds);
							part.Parameters.Add(GetParameterName(2652), date.ToString(GetParameterName(24388)));
						}
						else if (field == 48)
						{
							part.Parameters.Add(GetParameterName(24350), ReadStringValue(stream));
						}
						else if (field == 64)
						{
							part.Parameters.Add(GetParameterName(24326), ReadStringValue(stream));
						}
						else
						{
							// Any other well-known field is treated as having a one-octet value,
							// which is skipped.
							stream.Seek(1L, SeekOrigin.Current);
						}
					}
					else
					{
						// An octet below 128 starts a textual name, so it is pushed back and read
						// as a whole string. The value is text only if the next octet is also
						// below 128; otherwise that octet is consumed and the value stays null.
						stream.Seek(-1L, SeekOrigin.Current);
						string name = ReadStringValue(stream);
						string value = null;
						int next = stream.ReadByte();
						if (next < 128)
						{
							stream.Seek(-1L, SeekOrigin.Current);
							value = ReadStringValue(stream);
						}
						part.Parameters.Add(name, value);
					}
				}
				// The stream is rewound to start so the same header bytes are also kept raw in
				// part.Header, and the data follows directly after them.
				stream.Seek(start, SeekOrigin.Begin);
				stream.Read(headerData, 0, headerLength);
				part.Header = headerData;
				stream.Read(data, 0, dataLength);
				part.Data = data;
				message.Parts.Add(part);
			}
			return message;
		}

		/// <summary>
		/// Header fields may come in any order; each octet XOR 128 selects a HeaderField case, and
		/// the first octet that matches no case ends the loop and is pushed back.
		/// </summary>
		private void ReadHeaders(Stream stream)
		{
			bool reading = true;
			while (reading)
			{
				int octet;
				switch ((HeaderField)(stream.ReadByte() ^ 128))
				{
					case HeaderField.Bcc:
						Header.Bcc = ReadTextValue(stream);
						break;
					case HeaderField.Cc:
						Header.Cc = ReadTextValue(stream);
						break;
					case HeaderField.ContentLocation:
						Header.ContentLocation = ReadStringValue(stream);
						break;
					case HeaderField.ContentType:
						Header.ContentType = ReadContentType(stream);
						break;
					case HeaderField.Date:
						Header.Date = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(ReadLongIntegerValue(stream));
						break;
					case HeaderField.DeliveryReport:
						Header.DeliveryReport = ReadYesNoValue(stream);
						break;
					case HeaderField.DeliveryTime:
						Header.DeliveryTime = ReadTimeValue(stream);
						break;
					case HeaderField.Expiry:
						Header.Expiry = ReadTimeValue(stream);
						break;
					case HeaderField.From:
						Header.From = ReadTextField(stream);
						break;
					case HeaderField.MessageClass:
						octet = stream.ReadByte();
						// Codes above 127 are cast to the enum directly; otherwise the class is
						// given as text that must match an enum name, or Enum.Parse throws.
						if (octet > 127)
						{
							Header.MessageClass = (MessageClass)octet;
						}
						else
						{
							stream.Seek(-1L, SeekOrigin.Current);
							Header.MessageClass = (MessageClass)Enum.Parse(typeof(MessageClass), ReadStringValue(stream));
						}
						break;
					case HeaderField.MessageID:
						Header.MessageID = ReadStringValue(stream);
						break;
					case HeaderField.MessageType:
						Header.MessageType = (MessageTypes)stream.ReadByte();
						break;
					case HeaderField.MMSVersion:
						octet = stream.ReadByte();
						// The major number sits in bits 4 to 6 and the minor in bits 0 to 3, so
						// 0x92 gives 1 and 2.
						Header.MMSVersionMajor = (short)((octet & 112) >> 4);
						Header.MMSVersionMinor = (short)(octet & 15);
						break;
					case HeaderField.MessageSize:
						Header.MessageSize = ReadLongIntegerValue(stream);
						break;
					case HeaderField.Priority:
						Header.Priority = (Priorities)stream.ReadByte();
						break;
					case HeaderField.ReadReply:
						Header.ReadReply = ReadYesNoValue(stream);
						break;
					case HeaderField.ReportAllowed:
						Header.ReportAllowed = ReadYesNoValue(stream);
						break;
					case HeaderField.ResponseStatus:
						Header.ResponseStatus = (ResponseStatuses)stream.ReadByte();
						break;
					case HeaderField.ResponseText:
						Header.ResponseText = ReadTextValue(stream);
						break;
					case HeaderField.SenderVisibility:
						Header.SenderVisibility = ReadYesNoValue(stream);
						break;
					case HeaderField.Status:
						Header.Status = (Status)stream.ReadByte();
						break;
					case HeaderField.Subject:
						Header.Subject = ReadTextValue(stream);
						break;
					case HeaderField.To:
						Header.To = ReadTextValue(stream);
						break;
					case HeaderField.TransactionId:
						Header.TransactionId = ReadStringValue(stream);
						break;
					default:
						stream.Seek(-1L, SeekOrigin.Current);
						reading = false;
						break;
				}
			}
		}

		/// <summary>
		/// The first octet is only peeked to choose the form: up to 31 is length-prefixed, 32 to
		/// 127 is a text media type, and 128 or above is a short-integer code looked up through
		/// MMSHeader.GetFieldName.
		/// </summary>
		internal static MMSContentType ReadContentType(Stream stream)
		{
			MMSContentType contentType = new MMSContentType();
			int octet = stream.ReadByte();
			stream.Seek(-1L, SeekOrigin.Current);
			if (octet <= 31)
			{
				// The length is discarded, and parsing continues with the media type that follows
				// it.
				ReadLengthValue(stream);
				octet = stream.ReadByte();
				stream.Seek(-1L, SeekOrigin.Current);
				if (octet > 31 && octet < 128)
				{
					contentType.MediaType = ReadStringValue(stream);
				}
				else
				{
					contentType.MediaType = MMSHeader.GetFieldName(ReadCharsetCode(stream));
				}
			}
			else if (octet < 128)
			{
				contentType.MediaType = ReadStringValue(stream);
			}
			else
			{
				contentType.MediaType = MMSHeader.GetFieldName(ReadShortIntegerValue(stream));
			}
			bool done = false;
			// Parameters repeat until an octet that is no ContentParameter after XOR 128, and that
			// octet is pushed back for the caller.
			while (!done)
			{
				octet = stream.ReadByte();
				switch ((ContentParameter)(octet ^ 128))
				{
					case ContentParameter.Charset:
						octet = stream.ReadByte();
						stream.Seek(-1L, SeekOrigin.Current);
						// Exactly 128 is consumed and mapped to a fixed table string; any other
						// value goes through ReadCharsetCode and MMSHeader.GetValueName.
						if (octet == 128)
						{
							stream.ReadByte();
							contentType.Charset = GetParameterName(24394);
						}
						else
						{
							contentType.Charset = MMSHeader.GetValueName(ReadCharsetCode(stream));
						}
						break;
					case ContentParameter.Name:
						contentType.Name = ReadStringValue(stream);
						break;
					case ContentParameter.Filename:
						contentType.Filename = ReadStringValue(stream);
						break;
					case ContentParameter.Type:
						octet = stream.ReadByte();
						stream.Seek(-1L, SeekOrigin.Current);
						if (octet < 128)
						{
							contentType.Type2 = ReadStringValue(stream);
						}
						else
						{
							contentType.Type2 = ReadShortIntegerValue(stream).ToString();
						}
						break;
					case ContentParameter.Start:
						contentType.Start = ReadStringValue(stream);
						break;
					case ContentParameter.StartInfo:
						contentType.StartInfo = ReadStringValue(stream);
						break;
					case ContentParameter.Comment:
						contentType.Comment = ReadStringValue(stream);
						break;
					case ContentParameter.Domain:
						contentType.Domain = ReadStringValue(stream);
						break;
					case ContentParameter.Path:
						contentType.Path = ReadStringValue(stream);
						break;
					default:
						stream.Seek(-1L, SeekOrigin.Current);
						done = true;
						break;
				}
			}
			return contentType;
		}

		/// <summary>
		/// Below 31 a long integer is read and above 127 a short integer; for 31 to 127 the method
		/// returns 0 and consumes nothing.
		/// </summary>
		internal static int ReadCharsetCode(Stream stream)
		{
			int octet = stream.ReadByte();
			stream.Seek(-1L, SeekOrigin.Current);
			if (octet < 31)
			{
				return ReadLongIntegerValue(stream);
			}
			if (octet > 127)
			{
				return ReadShortIntegerValue(stream);
			}
			return 0;
		}

		/// <summary>
		/// The first octet is a byte count of at most 30, followed by that many bytes, most
		/// significant first, so 02 01 00 gives 256. A larger first octet is pushed back and 0 is
		/// returned.
		/// </summary>
		internal static int ReadLongIntegerValue(Stream stream)
		{
			int value = 0;
			int length = stream.ReadByte();
			if (length <= 30)
			{
				for (int i = 0; i < length; i++)
				{
					value <<= 8;
					value += stream.ReadByte();
				}
			}
			else
			{
				stream.Seek(-1L, SeekOrigin.Current);
			}
			return value;
		}

		/// <summary>
		/// A value length, then the absolute token with a date in seconds since 1970, or the
		/// relative token with seconds from now.
		/// </summary>
		internal static DateTime ReadTimeValue(Stream stream)
		{
			ReadLengthValue(stream);
			bool absolute = stream.ReadByte() == 128;
			// A short or long integer, read as a charset code is.
			int seconds = ReadCharsetCode(stream);
			// The relative form counts from the local DateTime.Now, while the absolute form counts
			// from the 1970 value built here.
			return absolute ? new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(seconds) : DateTime.Now.AddSeconds(seconds);
		}

		internal static int ReadShortIntegerValue(Stream stream)
		{
			int octet = stream.ReadByte();
			// Clearing the top bit turns 0x83 into 3.
			return octet & 127;
		}

		internal static bool ReadYesNoValue(Stream stream)
		{
			int octet = stream.ReadByte();
			// Only 128 means yes; every other octet, including end of stream, reads as no.
			return octet == 128;
		}

		internal static string ReadTextField(Stream stream)
		{
			// After the length, a token of 128 means text follows; any other token gives an empty
			// string.
			ReadLengthValue(stream);
			int token = stream.ReadByte();
			if (token == 128)
			{
				return ReadTextValue(stream);
			}
			return "";
		}

		internal static string ReadTextValue(Stream stream)
		{
			StringBuilder builder = new StringBuilder();
			int octet = stream.ReadByte();
			stream.Seek(-1L, SeekOrigin.Current);
			// Below 32 the text is length-prefixed: the octet after the length is skipped, length
			// minus one characters are read, and trailing NULs are trimmed. Otherwise a
			// zero-terminated string is read.
			if (octet < 32)
			{
				int length = ReadLengthValue(stream);
				stream.ReadByte();
				for (int i = 0; i < length - 1; i++)
				{
					builder.Append((char)stream.ReadByte());
				}
				return builder.ToString().TrimEnd('\0');
			}
			return ReadStringValue(stream);
		}

		internal static string ReadStringValue(Stream stream)
		{
			StringBuilder builder = new StringBuilder();
			int octet = stream.ReadByte();
			// A leading quote octet (34) is dropped. Each later octet becomes one char until a
			// zero octet or the end of the stream, where ReadByte returns -1.
			if (octet == 34)
			{
				octet = stream.ReadByte();
			}
			while (octet > 0)
			{
				builder.Append((char)octet);
				octet = stream.ReadByte();
			}
			return builder.ToString();
		}

		internal static int ReadLengthValue(Stream stream)
		{
			int octet = stream.ReadByte();
			// Octets below 31 are the length itself, and 31 means a uintvar follows; any other
			// octet is consumed and gives 0.
			if (octet < 31)
			{
				return octet;
			}
			if (octet == 31)
			{
				return ReadUintVarValue(stream);
			}
			return 0;
		}

		/// <summary>
		/// Each octet adds its low seven bits, and a set top bit means another octet follows, so 81
		/// 23 gives 1 * 128 + 35 = 163.
		/// </summary>
		internal static int ReadUintVarValue(Stream stream)
		{
			int value = 0;
			int octet = stream.ReadByte();
			while (octet >= 128)
			{
				value <<= 7;
				value |= octet & 127;
				octet = stream.ReadByte();
			}
			value <<= 7;
			value |= octet & 127;
			return value;
		}

		internal static string GetParameterName(int id)
		{
			// Decode uses the strings from Resources3.StringTable both as parameter names and as
			// the date format string.
			return Resources3.StringTable.GetString(id);
		}
	}
}
