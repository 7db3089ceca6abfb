namespace WapPushBuilders
{
    using Solsanex.SMPP.Buffers;
    using Solsanex.SMPP.Builders;
    using Solsanex.SMPP.Common;
    using Solsanex.SMPP.Headers;
    using Solsanex.SMPP.PDU;
    using Sms;
    using System;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Builds a submit_sm for a WAP push; setters return this so calls chain, and unset optional
    /// times stay null.
    /// </summary>
    internal class WapPushBuilder :
        SmppRequestBuilderBase<IWapPushBuilder, SubmitSm>,
        IWapPushBuilder,
        IBuilder<SubmitSm>
    {
        private string _scheduleDeliveryTime = null;
        private string _validityPeriod = null;
        private byte _transactionId = 0;
        private string _url = null;
        private string _title = null;

        public WapPushBuilder()
        {
            // 8-bit class 1 data to the WAP push port 2948 from the WSP port 9200, in every part.
            DataCoding = DataCodings.Class1ME8Bit;
            AddUserDataHeader(new ApplicationPortAddressingScheme16bit(0x0B84, 0x23F0));
        }

        /// <summary>
        /// The push body is made anew on every Create; the base splits it with 8-bit
        /// concatenation when it does not fit one message.
        /// </summary>
        protected override SubmitSm[] EncodeSegments(EncodingMapper mapper)
        {
            ShortMessage = CreateBody();
            return base.EncodeSegments(mapper);
        }

        /// <summary>
        /// WSP push of a Service Indication (WBXML, SI 1.0): href from the URL, the title as the
        /// indication text. The URL is required: a null URL throws at the first StartsWith check.
        /// </summary>
        private byte[] CreateBody()
        {
            using (var writer = new PduWriter())
            {
                string url = _url;

                // WSP: transaction id, PDU type Push, headers length 1, content type
                // application/vnd.wap.sic (well-known 0x2E)
                writer.WriteByte(_transactionId);
                writer.WriteByte(0x06);
                writer.WriteByte(0x01);
                writer.WriteByte(0xAE);

                // WBXML 1.2, public id SI 1.0, charset UTF-8, no string table; <si>, <indication
                // with attributes and content
                writer.WriteBytes(new byte[] { 0x02, 0x05, 0x6A, 0x00, 0x45, 0xC6 });

                // href attribute start tokens carry the URL prefix
                if (url.StartsWith("http://www."))
                {
                    writer.WriteByte(0x0D);
                    url = url.Remove(0, "http://www.".Length);
                }
                else if (url.StartsWith("http://"))
                {
                    writer.WriteByte(0x0C);
                    url = url.Remove(0, "http://".Length);
                }
                else if (url.StartsWith("https://www."))
                {
                    writer.WriteByte(0x0F);
                    url = url.Remove(0, "https://www.".Length);
                }
                else if (url.StartsWith("https://"))
                {
                    writer.WriteByte(0x0E);
                    url = url.Remove(0, "https://".Length);
                }
                else
                {
                    writer.WriteByte(0x0B);
                }

                // The capturing group keeps each matched suffix as its own element, so suffixes are
                // encoded as single tokens and the text between them as inline strings.
                foreach (string part in Regex.Split(url, "(\\.com/|\\.org/|\\.edu/|\\.net/)"))
                {
                    if (part == ".com/")
                        writer.WriteByte(0x85);
                    else if (part == ".edu/")
                        writer.WriteByte(0x86);
                    else if (part == ".net/")
                        writer.WriteByte(0x87);
                    else if (part == ".org/")
                        writer.WriteByte(0x88);
                    else
                        WriteMessage(writer, part);
                }

                // action="signal-medium", end of attributes, the title as content, then the ends
                // of <indication> and <si>
                writer.WriteByte(0x07);
                writer.WriteByte(0x01);
                WriteMessage(writer, _title);
                writer.WriteByte(0x01);
                writer.WriteByte(0x01);

                return writer.ToByteArray();
            }
        }

        protected override SubmitSm CreatePdu()
        {
            var submitSm = new SubmitSm();

            submitSm.ServiceType = this.ServiceTypeValue;
            submitSm.DataCoding = this.DataCoding;
            submitSm.ScheduledDeliveryTime = this._scheduleDeliveryTime;
            submitSm.ValidityPeriod = this._validityPeriod;
            submitSm.SourceAddress = this.SourceAddress;
            submitSm.DestinationAddress = this.DestinationAddress;

            return submitSm;
        }

        /// <summary>
        /// WBXML inline string: the byte 0x03, the UTF-8 bytes, then a zero terminator. A null
        /// value (no title) throws.
        /// </summary>
        internal static void WriteMessage(PduWriter writer, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            writer.WriteByte(3);
            writer.WriteBytes(bytes);
            writer.WriteByte(0);
        }

        IWapPushBuilder IWapPushBuilder.TransactionId(byte value)
        {
            this._transactionId = value;
            return this;
        }

        IWapPushBuilder IWapPushBuilder.Title(string value)
        {
            this._title = value;
            return this;
        }

        IWapPushBuilder IWapPushBuilder.Url(string value)
        {
            this._url = value;
            return this;
        }

        IWapPushBuilder IWapPushBuilder.To(string address)
        {
            return base.To(address);
        }

        IWapPushBuilder IWapPushBuilder.To(string address, AddressTON ton, AddressNPI npi)
        {
            return base.To(address, ton, npi);
        }

        IWapPushBuilder IWapPushBuilder.DeliverAt(DateTime dateTime)
        {
            // DateTime.MinValue clears a previously set delivery time instead of formatting it.
            if (dateTime == DateTime.MinValue)
                this._scheduleDeliveryTime = null;
            else
                this._scheduleDeliveryTime = SmppTime.Format(dateTime);
            return this;
        }

        IWapPushBuilder IWapPushBuilder.DeliverIn(TimeSpan timeSpan)
        {
            // A zero span clears the delivery time, so DeliverIn(TimeSpan.Zero) undoes an earlier
            // DeliverAt.
            if (timeSpan == TimeSpan.Zero)
                this._scheduleDeliveryTime = null;
            else
                this._scheduleDeliveryTime = SmppTime.Format(timeSpan);
            return this;
        }

        IWapPushBuilder IWapPushBuilder.ExpireAt(DateTime dateTime)
        {
            // DeliverAt/DeliverIn and ExpireAt/ExpireIn share one field each, so the last call
            // wins.
            if (dateTime == DateTime.MinValue)
                this._validityPeriod = null;
            else
                this._validityPeriod = SmppTime.Format(dateTime);
            return this;
        }

        IWapPushBuilder IWapPushBuilder.ExpireIn(TimeSpan timeSpan)
        {
            if (timeSpan == TimeSpan.Zero)
                this._validityPeriod = null;
            else
                this._validityPeriod = SmppTime.Format(timeSpan);
            return this;
        }
    }
}
