/*
 * Builds SMPP data_sm requests on top of a shared request builder. Fluent calls record
 * registered-delivery flags, national-language shift headers or a delivery receipt, and each
 * returns the builder for chaining. CreatePdu copies the service type, addresses, coding and the
 * collected flag byte into a new DataSm. EncodeSegments first turns any stored receipt into
 * message bytes and passes ApplyReceipt to Set, then defers to the base encoding. A receipt must
 * be supplied before any message text or bytes are set.
 */
using Solsanex.SMPP.Builders;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Headers;
using Solsanex.SMPP.PDU;
using Solsanex.SMPP.Parameters;
using Localization;
using Sms;
using System;
using System.Runtime.CompilerServices;

namespace DataSmBuilders
{
    internal class DataSmBuilder : SmppRequestBuilderBase<IDataSmBuilder, DataSm>, IDataSmBuilder, IBuilder<DataSm>, ISourceAddressBuilder<IDataSmBuilder>, IDestinationAddressBuilder<IDataSmBuilder>, IParametersBuilder<IDataSmBuilder>, IRegisteredDeliveryBuilder<IDataSmBuilder>
    {
        /// <summary>
        /// Receipt to send in place of message text; null means an ordinary message.
        /// </summary>
        private Receipt _receipt;

        /// <summary>
        /// registered_delivery bits gathered from the three methods below; it starts at zero, so
        /// nothing is requested unless one of them is called.
        /// </summary>
        private byte _deliveryReceipt;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSmBuilder()
        {
            // data_sm has no short_message field, so the message travels in message_payload.
            MessageInPayload();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataSmBuilder DeliveryReceipt(SMSCDeliveryReceipt value)
        {
            // OR-ing lets several calls combine, e.g. values 0x01 then 0x04 leave 0x05, and bits
            // are never cleared. Convert.ToByte throws OverflowException for a value above 255.
            _deliveryReceipt |= System.Convert.ToByte(value);
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataSmBuilder Acknowledgement(SMEAcknowledgement value)
        {
            _deliveryReceipt |= System.Convert.ToByte(value);
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataSmBuilder IntermediateNotification()
        {
            _deliveryReceipt |= System.Convert.ToByte(Solsanex.SMPP.Common.IntermediateNotification.Requested);
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataSmBuilder Receipt(Receipt receipt)
        {
            // Rejects the receipt once message content exists, because encoding overwrites
            // ShortMessage with the receipt bytes.
            if (ShortMessage != null || MessageText != null)
            {
                throw new InvalidOperationException(StringTable.ejz(13558));
            }

            _receipt = receipt;
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataSmBuilder NationalLanguageSingleShift(NationalLanguage value)
        {
            // Stored as a user data header element through the base builder rather than as a TLV.
            AddUserDataHeader(new NationalLanguageSingleShift(value));
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataSmBuilder NationalLanguageLockingShift(NationalLanguage value)
        {
            AddUserDataHeader(new NationalLanguageLockingShift(value));
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override DataSm CreatePdu()
        {
            DataSm dataSm = new DataSm();
            dataSm.ServiceType = ServiceTypeValue;
            dataSm.SourceAddress = SourceAddress;
            dataSm.DestinationAddress = DestinationAddress;
            dataSm.DataCoding = DataCoding;
            // The OR-ed byte, which stays zero when none of the flag methods ran.
            dataSm.RegisteredDelivery = _deliveryReceipt;
            return dataSm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override DataSm[] EncodeSegments(EncodingMapper mapper)
        {
            if (_receipt != null)
            {
                // Renders the receipt in the encoding mapped for DataCoding, so the bytes match
                // the coding declared in the PDU.
                ShortMessage = _receipt.GetBytes(mapper.GetMappedEncoding(DataCoding));
                // Convert.ToUInt16 throws OverflowException for more than 65535 bytes instead of
                // truncating the length.
                MessagePayloadLength = System.Convert.ToUInt16(ShortMessage.Length);
                Set(new Action<DataSm>(ApplyReceipt));
            }

            return base.EncodeSegments(mapper);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyReceipt(DataSm pdu)
        {
            // Marks the PDU as an SMSC delivery receipt and carries the message id, state and GSM
            // network error code as TLVs.
            pdu.MessageType = MessageTypes.SMSCDeliveryReceipt;
            pdu.Parameters.Add(new ReceiptedMessageIdParameter(_receipt.MessageId));
            pdu.Parameters.Add(new MessageStateParameter(_receipt.State));
            pdu.Parameters.Add(NetworkErrorCodeParameter.GSM(_receipt.ErrorCode));
        }
    }
}
