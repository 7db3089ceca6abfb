/*
 * Encodes a push message carrying a URL and a title as a binary payload and wraps it in one or
 * more SubmitSm messages. The option methods store values in fields. Given a client, CreateSMS
 * writes a fixed header, then the URL with known prefixes and domain suffixes replaced by single
 * bytes, then the title. A payload under 134 bytes goes out in one message; a larger one is split
 * into 128-byte concatenated parts that share a reference number from the client. CreateMessage
 * supplies the common addressing, coding and timing for every part.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Common.Headers;
using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP.Builders
{
	class WapPushBuilder : Builder<IWapPushBuilder, SubmitSm>, IWapPushBuilder
	{
		private String _sheduleDeliverTime;
		private String _validityPeriod;
		private Byte _transactionId;
		private String _url;
		private String _title;

		#region IWapPushBuilder Members

		IWapPushBuilder IWapPushBuilder.TransactionId(Byte id)
		{
			_transactionId = id;
			return this;
		}

		IWapPushBuilder IWapPushBuilder.Title(String urlTitle)
		{
			_title = urlTitle;
			return this;
		}

		IWapPushBuilder IWapPushBuilder.Url(String pushUrl)
		{
			_url = pushUrl;
			return this;
		}

		/// <summary>
		/// These To overloads forward to the base implementations so that they are exposed through
		/// IWapPushBuilder.
		/// </summary>
		IWapPushBuilder IWapPushBuilder.To(string destAddr)
		{
			return base.To(destAddr);
		}

		IWapPushBuilder IWapPushBuilder.To(string destAddr, AddressTON ton, AddressNPI npi)
		{
			return base.To(destAddr, ton, npi);
		}

		public override IWapPushBuilder To(string destAddr, byte ton, byte npi)
		{
			return base.To(destAddr, ton, npi);
		}


		/// <summary>
		/// Scheduling and expiry follow the same rule as in the other builders: MinValue or
		/// TimeSpan.Zero clears the value, and the last call of each pair wins.
		/// </summary>
		IWapPushBuilder IWapPushBuilder.DeliverAt(DateTime dateTime)
		{
			if (dateTime == DateTime.MinValue)
			{
				_sheduleDeliverTime = null;
			}
			else
			{
				_sheduleDeliverTime = FormatDateTime(dateTime);
			}
			return this;
		}

		IWapPushBuilder IWapPushBuilder.DeliverIn(TimeSpan timeSpan)
		{
			if (timeSpan == TimeSpan.Zero)
			{
				_sheduleDeliverTime = null;
			}
			else
			{
				_sheduleDeliverTime = FormatTimeSpan(timeSpan);
			}
			return this;
		}

		IWapPushBuilder IWapPushBuilder.ExpireAt(DateTime dateTime)
		{
			if (dateTime == DateTime.MinValue)
			{
				_validityPeriod = null;
			}
			else
			{
				_validityPeriod = FormatDateTime(dateTime);
			}
			return this;
		}

		IWapPushBuilder IWapPushBuilder.ExpireIn(TimeSpan timeSpan)
		{
			if (timeSpan == TimeSpan.Zero)
			{
				_validityPeriod = null;
			}
			else
			{
				_validityPeriod = FormatTimeSpan(timeSpan);
			}
			return this;
		}

		#endregion

		#region WapPushBuilder members

		/// <summary>
		/// No receipt flag is set here; CreateSMS replaces the data coding and adds headers on each
		/// message this returns.
		/// </summary>
		protected override SubmitSm CreateMessage()
		{
			SubmitSm sms = new SubmitSm(_serviceType, (Byte)_sourceAddrTON, (Byte)_sourceAddrNPI, _sourceAddr, (Byte)_destAddrTON, (Byte)_destAddrNPI, _destAddr);

			sms.DataCoding = _dataCoding;
			sms.ScheduleDeliveryTime = _sheduleDeliverTime;
			sms.ValidityPeriod = _validityPeriod;

			return sms;
		}

		protected override IList<SubmitSm> CreateSMS(SmppClientBase client)
		{
			List<SubmitSm> messages = new List<SubmitSm>();

			SmppBuffer sb = new SmppBuffer();

			// WAP Push PDU
			// TransactionId
			sb += SmppBuffer.FromByte(_transactionId);
			// Push Message
			sb += SmppBuffer.FromByte(0x06);
			// Content Length
			sb += SmppBuffer.FromByte(0x01);
			// 0xAE
			sb += SmppBuffer.FromByte(0xAE);
			// Header Field Name
			// x-wap-application-id
			sb += SmppBuffer.FromByte(0x02);
			// Header Field Value
			// /wap.wap.oma.org.ringingtones.rt (Well-Known)
			sb += SmppBuffer.FromByte(0x05);
			sb += SmppBuffer.FromByte(0x6A);
			// Content Type
			// application/vnd.wap.?c (Void)
			sb += SmppBuffer.FromByte(0x00);
			sb += SmppBuffer.FromByte(0x45);
			// application/vnd.wap.multipart.mixed (Well-Known)
			sb += SmppBuffer.FromByte(0xC6);

			// вместо этого могут использоватся разные типы содержимого в зависимости от apllication-id
			// application/vnd.wap.wmlc (Well-Known)
			// application/vnd.wap.sic (Well-Known)
			// application/vnd.wap.slc (Well-Known)
			// application/vnd.wap.coc (Well-Known)
			// application/vnd.oma.drm.message (Well-Known)

			// WBXML Entry 1 

			// спрятали URL для вычисления общей длинны сообщения
			String url = _url;
			// Prefix 3
			// http://www.
			if (_url.StartsWith("http://www."))
			{
				sb += SmppBuffer.FromByte(0x0D);
				url = _url.Remove(0, "http://www.".Length);
			}
			// Prefix 2
			// http://
			else if (_url.StartsWith("http://"))
			{
				sb += SmppBuffer.FromByte(0x0C);
				url = _url.Remove(0, "http://".Length);
			}
			// Prefix 5
			// https://www.
			else if (_url.StartsWith("https://www."))
			{
				sb += SmppBuffer.FromByte(0x0F);
				url = _url.Remove(0, "https://www.".Length);
			}
			// Prefix 4
			// https://
			else if (_url.StartsWith("https://"))
			{
				sb += SmppBuffer.FromByte(0x0E);
				url = _url.Remove(0, "https://".Length);
			}
			// No Prefix
			else
			{
				// With no recognised prefix, the whole URL becomes the text that is split below,
				// unchanged.
				sb += SmppBuffer.FromByte(0x0B);
			}

			// Because the pattern is a capturing group, Regex.Split keeps each matched suffix as
			// its own element: "example.com/a" gives "example", ".com/" and "a". A URL ending in a
			// suffix leaves a trailing empty string, which is written as an empty string entry.
			String[] parts = Regex.Split(url, "(\\.com/|\\.org/|\\.edu/|\\.net/)");
			foreach (String s in parts)
			{
				// Suffix 4
				// .com/
				if (s == ".com/")
				{
					sb += SmppBuffer.FromByte(0x85);
				}
				// Suffix 2
				// .edu/
				else if (s == ".edu/")
				{
					sb += SmppBuffer.FromByte(0x86);
				}
				// Suffix 3
				// .net/
				else if (s == ".net/")
				{
					sb += SmppBuffer.FromByte(0x87);
				}
				// Suffix 1
				// .org/
				else if (s == ".org/")
				{
					sb += SmppBuffer.FromByte(0x88);
				}
				// иначе вставляем строку
				else
				{
					WriteString(ref sb, s);
				}
			}

			// MS Alert with Message Text
			sb += SmppBuffer.FromByte(0x07);
			sb += SmppBuffer.FromByte(0x01);
			// The title follows as one string entry, in the same format as the URL text.
			WriteString(ref sb, _title);

			// SL Text
			sb += SmppBuffer.FromByte(0x01);
			sb += SmppBuffer.FromByte(0x01);

			// Beside the port header (7 octets with the UDHL) a single part can hold up to 133
			// payload bytes; splitting uses 128 bytes per part, which leaves room for the extra
			// concatenation header.
			if (sb.Buffer.Length < 134)
			{
				// Single message: the payload goes out whole with only the port-addressing header,
				// so a 133-byte payload is sent as is.
				SubmitSm ssm = CreateMessage();
				ssm.EsmClass = 64;
				ssm.DataCoding = DataCodings.Class1ME8Bit;
				ssm.UserDataPdu.Headers.Add(InformationElementIdentifiers.ApplicationPortAddressing, new byte[] {0x0B, 0x84, 0x23, 0xF0});
				ssm.UserDataPdu.ShortMessage = sb.Buffer;

				DoCustomActions(ssm);
				messages.Add(ssm);
			}
			else
			{
				// Example: a 500-byte payload gives ceil(500 / 128) = 4 parts of 128, 128, 128 and
				// 116 bytes.
				Int32 totalPartsCount = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(sb.Buffer.Length) / Convert.ToDouble(128)));
				// All parts share this reference number, while part numbers run from 1 up to the
				// total.
				Byte refNumber = client.SequenceGenerator.NextReferenceNumber();

				Int32 offset = 0;
				Int32 curPart = 0;
				while (offset < sb.Buffer.Length)
				{
					SubmitSm ssm = CreateMessage();
					ssm.EsmClass = 64;
					ssm.DataCoding = DataCodings.Class1ME8Bit;
					// Convert.ToByte throws OverflowException once the part count passes 255,
					// which means a payload over 32,640 bytes.
					ssm.UserDataPdu.Headers.Add(new ConcatenatedShortMessages8bit(refNumber, Convert.ToByte(totalPartsCount), Convert.ToByte(curPart + 1)));
					ssm.UserDataPdu.Headers.Add(InformationElementIdentifiers.ApplicationPortAddressing, new byte[] { 0x0B, 0x84, 0x23, 0xF0 });
					// Each part takes 128 bytes except the last, which takes what remains; for a
					// 134-byte payload that is 128 and then 6.
					Int32 copyLength = 128;
					if (offset + copyLength > sb.Buffer.Length)
						copyLength = sb.Buffer.Length - offset;

					Byte[] temp = new Byte[copyLength];
					Array.Copy(sb.Buffer, offset, temp, 0, temp.Length);
					ssm.UserDataPdu.ShortMessage = temp;

					// DoCustomActions runs once per part, after its headers and payload are set.
					DoCustomActions(ssm);
					messages.Add(ssm);

					offset += copyLength;
					curPart++;
				}
			}

			return messages;
		}

		#endregion

		/// <summary>
		/// Writes a string entry: the byte 0x03, then the UTF-8 bytes of str, then a 0x00
		/// terminator.
		/// </summary>
		private static void WriteString(ref SmppBuffer sb, String str)
		{
			Byte[] data = Encoding.UTF8.GetBytes(str);
			sb += SmppBuffer.FromByte(0x03);
			sb += SmppBuffer.FromByteArray(data);
			sb += SmppBuffer.FromByte(0x00);
		}
	}
}
