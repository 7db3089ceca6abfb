namespace WapPushBuilders
{
    using Solsanex.SMPP.Buffers;
    using Solsanex.SMPP.Builders;
    using Solsanex.SMPP.Common;
    using Solsanex.SMPP.PDU;
    using Sms;
    using System;
    using System.Text;

    /// <summary>
    /// Builds a submit_sm for a WAP push; setters return this so calls chain, and unset optional
    /// times stay null.
    /// </summary>
    internal class WapPushBuilder :
        SmppRequestBuilderBase<IWapPushBuilder, SubmitSm>,
        IWapPushBuilder,
        IBuilder<SubmitSm>
    {
        private object _scheduleDeliveryTime = null;
        private object _validityPeriod = null;
        private byte _transactionId = 0;
        private object _url = null;
        private object _title = null;

        /// <summary>
        /// Transaction id, link and title are stored but not copied onto the PDU here.
        /// </summary>
        protected override SubmitSm CreatePdu()
        {
            var submitSm = new SubmitSm();

            submitSm.ServiceType = (string)this.ServiceTypeValue;
            submitSm.DataCoding = this.DataCoding;
            // Both time fields hold either null or a string from SmppTime.Format, so these casts
            // only see strings or null.
            submitSm.ScheduledDeliveryTime = (string)this._scheduleDeliveryTime;
            submitSm.ValidityPeriod = (string)this._validityPeriod;
            submitSm.SourceAddress = (SmeAddress)this.SourceAddress;
            submitSm.DestinationAddress = (SmeAddress)this.DestinationAddress;

            return submitSm;
        }

        /// <summary>
        /// Writes the value as UTF-8 bytes between a leading 3 and a trailing 0, each written as a
        /// 32-bit integer.
        /// </summary>
        internal static void WriteMessage(PduWriter writer, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            writer.WriteInt32(3);
            writer.WriteBytes(bytes);
            writer.WriteInt32(0);
        }

        IWapPushBuilder IWapPushBuilder.TransactionId(byte o)
        {
            this._transactionId = o;
            return this;
        }

        IWapPushBuilder IWapPushBuilder.Title(string o)
        {
            this._title = o;
            return this;
        }

        IWapPushBuilder IWapPushBuilder.Url(string o)
        {
            this._url = o;
            return this;
        }

        IWapPushBuilder IWapPushBuilder.To(string o)
        {
            return base.To(o);
        }

        IWapPushBuilder IWapPushBuilder.To(string o, AddressTON s, AddressNPI x)
        {
            return base.To(o, s, x);
        }

        IWapPushBuilder IWapPushBuilder.DeliverAt(DateTime o)
        {
            // DateTime.MinValue clears a previously set delivery time instead of formatting it.
            if (o == DateTime.MinValue)
                this._scheduleDeliveryTime = null;
            else
                this._scheduleDeliveryTime = SmppTime.Format(o);
            return this;
        }

        IWapPushBuilder IWapPushBuilder.DeliverIn(TimeSpan o)
        {
            // A zero span clears the delivery time, so DeliverIn(TimeSpan.Zero) undoes an earlier
            // DeliverAt.
            if (o == TimeSpan.Zero)
                this._scheduleDeliveryTime = null;
            else
                this._scheduleDeliveryTime = SmppTime.Format(o);
            return this;
        }

        IWapPushBuilder IWapPushBuilder.ExpireAt(DateTime o)
        {
            // DeliverAt/DeliverIn and ExpireAt/ExpireIn share one field each, so the last call
            // wins.
            if (o == DateTime.MinValue)
                this._validityPeriod = null;
            else
                this._validityPeriod = SmppTime.Format(o);
            return this;
        }

        IWapPushBuilder IWapPushBuilder.ExpireIn(TimeSpan o)
        {
            if (o == TimeSpan.Zero)
                this._validityPeriod = null;
            else
                this._validityPeriod = SmppTime.Format(o);
            return this;
        }
    }
}
