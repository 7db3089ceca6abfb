namespace Solsanex.SMPP.Builders
{
    using Solsanex.SMPP.Buffers;
    using Solsanex.SMPP.Common;
    using Solsanex.SMPP.Headers;
    using Solsanex.SMPP.PDU;
    using Sms;
    using System;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Builds the submit_sm of an MMS PDU (OMA MMS encapsulation) sent as a WAP push: a WSP push
    /// header with content type application/vnd.wap.mms-message and application id
    /// x-wap-application:mms.ua, to the WAP push port 2948, as 8-bit class 1 data, split with
    /// 8-bit concatenation when it does not fit one message.
    /// </summary>
    internal abstract class MMSBuilder : SmppRequestBuilderBase<IMMSBuilder, SubmitSm>, IMMSBuilder
    {
        private string scheduledDeliveryTime;
        private string validityPeriod;
        private byte transactionId;

        protected MMSBuilder()
        {
            DataCoding = DataCodings.Class1ME8Bit;
            AddUserDataHeader(new ApplicationPortAddressingScheme16bit(0x0B84, 0x23F0));
        }

        /// <summary>
        /// Writes the MMS PDU: its header fields, binary encoded.
        /// </summary>
        protected abstract void WriteMessage(PduWriter writer);

        protected override SubmitSm[] EncodeSegments(EncodingMapper mapper)
        {
            using (var writer = new PduWriter())
            {
                // WSP: transaction id, PDU type Push, headers length 3, content type
                // application/vnd.wap.mms-message (0x3E), X-Wap-Application-Id mms.ua (4)
                writer.WriteBytes(new byte[] { transactionId, 0x06, 0x03, 0xBE, 0xAF, 0x84 });
                WriteMessage(writer);
                ShortMessage = writer.ToByteArray();
            }

            return base.EncodeSegments(mapper);
        }

        protected override SubmitSm CreatePdu()
        {
            var submitSm = new SubmitSm();
            submitSm.ServiceType = ServiceTypeValue;
            submitSm.SourceAddress = SourceAddress;
            submitSm.DestinationAddress = DestinationAddress;
            submitSm.DataCoding = DataCoding;
            submitSm.ScheduledDeliveryTime = scheduledDeliveryTime;
            submitSm.ValidityPeriod = validityPeriod;
            return submitSm;
        }

        /// <summary>
        /// Text-string: a leading byte of 0x80 or more is quoted with 0x7F; zero terminated.
        /// </summary>
        protected static byte[] TextString(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            byte[] quote = bytes.Length > 0 && bytes[0] >= 0x80 ? new byte[] { 0x7F } : new byte[0];
            return quote.Concat(bytes).Concat(new byte[] { 0 }).ToArray();
        }

        /// <summary>
        /// Encoded-string-value: a plain text-string for ASCII, else value-length, charset
        /// UTF-8 (106) and the text-string.
        /// </summary>
        protected static byte[] EncodedString(string value)
        {
            byte[] text = TextString(value);
            if (value == null || value.All(c => c < 0x80))
                return text;

            return ValueLength(text.Length + 1).Concat(new byte[] { 0xEA }).Concat(text).ToArray();
        }

        /// <summary>
        /// Long-integer: the count of octets, then the value big-endian.
        /// </summary>
        protected static byte[] LongInteger(long value)
        {
            byte[] bytes = BitConverter.GetBytes((ulong)value).Reverse().SkipWhile(b => b == 0).ToArray();
            if (bytes.Length == 0)
                bytes = new byte[] { 0 };

            return new[] { (byte)bytes.Length }.Concat(bytes).ToArray();
        }

        /// <summary>
        /// Value-length: one octet up to 30, else 31 and the length as uintvar.
        /// </summary>
        protected static byte[] ValueLength(int length)
        {
            if (length <= 30)
                return new[] { (byte)length };

            var uintvar = new System.Collections.Generic.List<byte> { (byte)(length & 0x7F) };
            for (length >>= 7; length > 0; length >>= 7)
                uintvar.Insert(0, (byte)(0x80 | (length & 0x7F)));
            uintvar.Insert(0, 31);
            return uintvar.ToArray();
        }

        /// <summary>
        /// MMS-Version short-integer: major in bits 4-6, minor in bits 0-3.
        /// </summary>
        protected static byte Version(Version version)
        {
            return (byte)(0x80 | (version.Major & 0x07) << 4 | (version.Minor & 0x0F));
        }

        IMMSBuilder IMMSBuilder.TransactionId(byte id)
        {
            transactionId = id;
            return this;
        }

        IMMSBuilder IMMSBuilder.DeliverAt(DateTime dateTime)
        {
            scheduledDeliveryTime = dateTime == DateTime.MinValue ? null : SmppTime.Format(dateTime);
            return this;
        }

        IMMSBuilder IMMSBuilder.DeliverIn(TimeSpan timeSpan)
        {
            scheduledDeliveryTime = timeSpan == TimeSpan.Zero ? null : SmppTime.Format(timeSpan);
            return this;
        }

        IMMSBuilder IMMSBuilder.ExpireAt(DateTime dateTime)
        {
            validityPeriod = dateTime == DateTime.MinValue ? null : SmppTime.Format(dateTime);
            return this;
        }

        IMMSBuilder IMMSBuilder.ExpireIn(TimeSpan timeSpan)
        {
            validityPeriod = timeSpan == TimeSpan.Zero ? null : SmppTime.Format(timeSpan);
            return this;
        }
    }
}
