/*
 * Defines SMPP support types: a license exception, user data header elements, callback delegates
 * and the interfaces that describe message parts. Each header class sets its IEI and allocates a
 * fixed-size Data array in its parameterless constructor. Its typed properties then read and write
 * fixed offsets of that array. The interfaces are combined into ISmppMessage, which also exposes
 * the owning client.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Security;

namespace Solsanex.SMPP.License {
	public class LicenseException : Exception {
		public LicenseException(string Message) : base(Message)
		{
		}
	}
}

namespace Solsanex.SMPP.Common.Headers {
	/// <summary>
	/// Data holds three bytes: reference number at index 0, total parts at 1, sequence number at 2.
	/// </summary>
	public class ConcatenatedShortMessages8bit : UserDataHeader {
		public ConcatenatedShortMessages8bit()
		{
			IEI = InformationElementIdentifiers.ConcatenatedShortMessages8bit;
			Data = new byte[3];
		}

		/// <summary>
		/// Chaining to this() allocates Data before the setters index into it; otherwise they would
		/// write to an unset array.
		/// </summary>
		public ConcatenatedShortMessages8bit(byte referenceNumber, byte total, byte sequence)
			: this()
		{
			ReferenceNumber = referenceNumber;
			Total = total;
			SequenceNumber = sequence;
		}


		public byte ReferenceNumber
		{
			get { return Data[0]; }
			set { Data[0] = value; }
		}

		public byte Total
		{
			get { return Data[1]; }
			set { Data[1] = value; }
		}

		public byte SequenceNumber
		{
			get { return Data[2]; }
			set { Data[2] = value; }
		}


	}
}

namespace Solsanex.SMPP.Common.Headers {
	/// <summary>
	/// Data holds four bytes: a two-byte reference at offsets 0–1, total at 2, sequence at 3.
	/// </summary>
	public class ConcatenatedShortMessage16bit : UserDataHeader {
		public ConcatenatedShortMessage16bit()
		{
			IEI = InformationElementIdentifiers.ConcatenatedShortMessage16bit;
			Data = new byte[4];
		}

		public ConcatenatedShortMessage16bit(ushort referenceNumber, byte total, byte sequence)
			: this()
		{
			ReferenceNumber = referenceNumber;
			Total = total;
			SequenceNumber = sequence;
		}


		public ushort ReferenceNumber
		{
			// The ReadUShort and WriteUShort helpers convert between the ushort and the two bytes
			// at offsets 0 and 1.
			get { return Data.ReadUShort(0); }
			set { value.WriteUShort(Data, 0); }
		}

		public byte Total
		{
			get { return Data[2]; }
			set { Data[2] = value; }
		}

		public byte SequenceNumber
		{
			get { return Data[3]; }
			set { Data[3] = value; }
		}


	}
}

namespace Solsanex.SMPP.Common.Headers {
	/// <summary>
	/// Data holds four bytes: destination port at offsets 0–1 and originator port at 2–3.
	/// </summary>
	public class ApplicationPortAddressingScheme16bit : UserDataHeader {
		public ApplicationPortAddressingScheme16bit()
		{
			IEI = InformationElementIdentifiers.ApplicationPortAddressingScheme16bit;
			Data = new byte[4];
		}

		public ApplicationPortAddressingScheme16bit(ushort destPort, ushort origPort)
			: this()
		{
			DestinationPort = destPort;
			OriginatorPort = origPort;
		}


		public ushort DestinationPort
		{
			get { return Data.ReadUShort(0); }
			set { value.WriteUShort(Data, 0); }
		}

		public ushort OriginatorPort
		{
			get { return Data.ReadUShort(2); }
			set { value.WriteUShort(Data, 2); }
		}

	}
}

namespace Solsanex.SMPP.Common.Headers {
	public class NationalLanguageLockingShift : UserDataHeader {
		public NationalLanguage Language
		{
			// A cast from byte to an enum accepts any byte, including one that matches no named
			// language.
			get { return (NationalLanguage)Data[0]; }
			set { Data[0] = (byte)value; }
		}

		public NationalLanguageLockingShift() {
			IEI = InformationElementIdentifiers.NationalLanguageLockingShift;
			Data = new byte[1];
		}

		public NationalLanguageLockingShift(NationalLanguage language) : this()
		{
			Language = language;
		}
	}
}

namespace Solsanex.SMPP.Common.Headers {
	/// <summary>
	/// This class keeps the same one-byte layout as the locking shift class and differs only in its
	/// IEI.
	/// </summary>
	public class NationalLanguageSingleShift : UserDataHeader {
		public NationalLanguage Language
		{
			get { return (NationalLanguage)Data[0]; }
			set { Data[0] = (byte)value; }
		}

		public NationalLanguageSingleShift() {
			IEI = InformationElementIdentifiers.NationalLanguageSingleShift;
			Data = new byte[1];
		}

		public NationalLanguageSingleShift(NationalLanguage language) : this()
		{
			Language = language;
		}
	}
}

namespace Solsanex.SMPP {
	public delegate void SmppPduAction(PDU.SmppPDU pdu);

	public delegate void SmsAction<T>(T pdu);
}

namespace Solsanex.SMPP.Common {

	public enum CorrelationStatus { InProcess, Success, Timeout, Disconnect }

	public interface ISmppHeader {
		uint Length { get; set; }
		CommandSet Command { get; set; }
		CommandStatus Status { get; set; }
		uint Sequence { get; set; }
	}

	public interface IOptionalParameters {
		TLVCollection Optional { get; set; }
	}

	public interface ISourceAddress {
		byte SourceAddrTon { get; set; }
		byte SourceAddrNpi { get; set; }
		string SourceAddr { get; set; }
	}

	public interface IDataCoding {
		DataCodings DataCoding { get; }
	}

	public interface IUserData {
		UserData UserDataPdu { get; set; }
	}

	/// <summary>
	/// ISmppMessage joins the header, addressing, coding, user data, optional parameter and
	/// concatenation views, and adds the client the message belongs to.
	/// </summary>
	public interface ISmppMessage : IConcatenation, IDataCoding, IOptionalParameters, ISmppHeader, ISourceAddress, IUserData {
		SmppClientBase Client { get; }
	}

	public delegate void BatchProcess();

	/// <summary>
	/// Inside Solsanex.SMPP.Common, an unqualified Action&lt;,&gt; resolves to this delegate rather
	/// than to System.Action&lt;T1,T2&gt;.
	/// </summary>
	public delegate void Action<TRequest, TResponse>(TRequest request, TResponse response);
}
