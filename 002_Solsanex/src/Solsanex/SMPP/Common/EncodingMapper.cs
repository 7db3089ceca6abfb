using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Text;
using Solsanex.SMPP.PDU;
using Solsanex.SMPP.Encodings;
using Solsanex.SMPP.Headers;
using CodingContracts;
using EncodingModels;
using ReceiptContracts;
using SmsEncoding;
using UserDataContracts;

namespace Solsanex.SMPP.Common
{
	/// <summary>
	/// SMPP encoding mapper
	/// </summary>
	public class EncodingMapper
	{
		#region Private members

		/// <summary>
		/// Keys are the DataCodings values cast to byte, so two codings with the same byte share
		/// one entry.
		/// </summary>
		private readonly Dictionary<byte, System.Text.Encoding> Encodings;
		
		private System.Text.Encoding addressEncoding;

		/// <summary>
		/// Returned for any coding with no mapping.
		/// </summary>
		internal static readonly System.Text.Encoding FallbackEncoding = System.Text.Encoding.GetEncoding(28591);

		#endregion Private members

		/// <summary>
		/// Default encoding mapper
		/// </summary>
		public static EncodingMapper Default = new EncodingMapper();

		/// <summary>
		/// Text that the writer appends to unsplit messages in trial mode (no licence).
		/// </summary>
		internal const string TrialSuffix = " [trial]";

		/// <summary>
		/// Initializes new instance
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public EncodingMapper()
		{
			// Every GSM-class coding gets its own GSMEncoding instance; UCS2 codings share the
			// framework's big-endian UTF-16.
			Encodings = new Dictionary<byte, System.Text.Encoding>();

			MapEncoding( DataCodings.Class0                 , new GSMEncoding() );
			MapEncoding( DataCodings.Class0FlashMessage     , new GSMEncoding() );
			MapEncoding( DataCodings.Class1                 , new GSMEncoding() );
			MapEncoding( DataCodings.Class1MEMessage        , new GSMEncoding() );
			MapEncoding( DataCodings.Class2                 , new GSMEncoding() );
			MapEncoding( DataCodings.Class2SIMMessage       , new GSMEncoding() );
			MapEncoding( DataCodings.Class3                 , new GSMEncoding() );
			MapEncoding( DataCodings.Class3TEMessage        , new GSMEncoding() );
			MapEncoding( DataCodings.Default                , new GSMEncoding() );

			MapEncoding( DataCodings.Class0FlashMessageUCS2	, System.Text.Encoding.BigEndianUnicode );
			MapEncoding( DataCodings.Class1MEMessageUCS2	, System.Text.Encoding.BigEndianUnicode );
			MapEncoding( DataCodings.Class2SIMMessageUCS2	, System.Text.Encoding.BigEndianUnicode );
			MapEncoding( DataCodings.Class3TEMessageUCS2	, System.Text.Encoding.BigEndianUnicode );
			MapEncoding( DataCodings.UCS2					, System.Text.Encoding.BigEndianUnicode );
		}


		/// <summary>
		/// Gets or sets address encoding
		/// </summary>
		public System.Text.Encoding AddressEncoding
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
				// With no explicit address encoding, whatever is mapped to Default is used, so
				// remapping Default also changes address encoding.
				return this.addressEncoding == null ? this.GetMappedEncoding(DataCodings.Default) : this.addressEncoding;
			}
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.addressEncoding = value; }
		}


		/// <summary>
		/// Maps encoding to the <see cref="DataCodings"/>
		/// </summary>
		/// <param name="dataCoding">SMPP DataCoding value</param>
		/// <param name="messageEncoding">System.Text.Encoding to bind to DataCoding value</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void MapEncoding(DataCodings dataCoding, System.Text.Encoding messageEncoding)
		{
			// The dictionary itself is the lock, so mapping and lookup from several threads do not
			// interleave.
			lock (this.Encodings)
			{
				// Mapping an existing coding replaces its encoding instead of throwing.
				if(!this.Encodings.ContainsKey((byte) dataCoding))
				{
					this.Encodings.Add((byte) dataCoding, messageEncoding);
				}
				else
				{
					this.Encodings[(byte) dataCoding] = messageEncoding;
				}
			}
		}


		/// <summary>
		/// Gets encoding mapped to value dataCoding
		/// </summary>
		/// <param name="dataCoding">SMPP DataCoding value</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public System.Text.Encoding GetMappedEncoding(DataCodings dataCoding)
		{
			lock (this.Encodings)
			{
				System.Text.Encoding encoding;
				bool found = Encodings.TryGetValue( (byte) dataCoding, out encoding );
				
				// Returning from inside the lock releases it on the way out.
				return found ? encoding : FallbackEncoding; 
			}
		}


		/// <summary>
		/// Text messgae from well known SMPP messages
		/// </summary>
		/// <param name="pdu">SMPP PDU</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMessageText(SmppPDU pdu)
        {
			byte[] buffer = pdu.GetShortMessageBytes();

			EncodingResolver resolver = new EncodingResolver(this);

			IUserDataHolder userDataHolder = pdu as IUserDataHolder;
			Headers.UserDataHeaderCollection headers = userDataHolder != null
				? (userDataHolder.UserData == null ? null : userDataHolder.UserData.Headers)
				: null;

			IDataCodingProvider codingProvider = pdu as IDataCodingProvider;
			DataCodings dataCoding = codingProvider != null ? codingProvider.DataCoding : DataCodings.Default;

			// Resolution sees the user data headers, so a header can change the encoding chosen
			// for this PDU.
			EncodingPair encodings = resolver.ResolveEncoding(dataCoding, headers);

			IReceiptHolder receiptHolder = pdu as IReceiptHolder;
			if(receiptHolder != null && receiptHolder.Receipt != null)
			{
				// A delivery receipt replaces the short message bytes, encoded with the same
				// resolved encoding.
				buffer = receiptHolder.Receipt.GetBytes(encodings.PrimaryEncoding);
			}

			if(buffer == null || buffer.Length == 0)
			{
				return string.Empty;
			}

			// Unlike the byte overload, trailing zero bytes are not trimmed here.
			return encodings.PrimaryEncoding.GetString(buffer);
		}


		/// <summary>
		/// Text message from bytes in specified encoding
		/// </summary>
		/// <param name="buffer">Message bytes</param>
		/// <param name="dataCoding">SMPP DataCoding value</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMessageText(byte[] buffer, DataCodings dataCoding)
		{
			if(buffer == null || buffer.Length == 0)
			{
				return string.Empty;
			}

			string result = "";

			int len = buffer.Length;
			// Trailing zero bytes are dropped first, e.g. {0x41, 0x42, 0, 0} decodes only the
			// first two bytes; an all-zero buffer gives an empty string.
			while(len > 0 && buffer[len - 1] == 0)
			{
				len--;
			}

			if(len > 0)
			{
				result = this.GetMappedEncoding(dataCoding).GetString(buffer, 0, len);
			}

			return result;
		}


		/// <summary>
		/// The trial suffix in the encoding mapped to the data coding.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] GetBytes(DataCodings dataCoding)
		{
			return GetMappedEncoding(dataCoding).GetBytes(TrialSuffix);
		}


		/// <summary>
		/// Gets bytes of the message in specified encoding
		/// </summary>
		/// <param name="message">SMSC message</param>
		/// <param name="dataCoding">SMPP DataCoding value</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] GetMessageBytes(string message, DataCodings dataCoding)
        {
			// Null or empty text yields null, not an empty array, despite the empty array set just
			// below.
			bool hasText = !string.IsNullOrEmpty(message);

			byte[] result = new byte[0];

			if(hasText)
			{
				// Unmapped codings fall back to FallbackEncoding through the lookup.
				Encoding encoding = GetMappedEncoding( dataCoding );
				result = encoding.GetBytes( message );
			}
			else
			{
				result = null;
			}

			return result;
		}

	}
}
