/*
 * Builds SMPP deliver_sm requests through the shared request builder, the same way as the data_sm
 * builder but with no registered-delivery flags. A receipt supplied before any message content is
 * kept until EncodeSegments. At that point it becomes the message bytes, and ApplyReceipt is
 * passed to Set so the PDU carries the receipt type and TLVs. CreatePdu fills the header fields of
 * each new DeliverSm.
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

namespace DeliverSmBuilders
{
    internal class DeliverSmBuilder : SmppRequestBuilderBase<IDeliverSmBuilder, DeliverSm>, IDeliverSmBuilder, IBuilder<DeliverSm>, ISourceAddressBuilder<IDeliverSmBuilder>, IDestinationAddressBuilder<IDeliverSmBuilder>, IParametersBuilder<IDeliverSmBuilder>
    {
        /// <summary>
        /// Null unless Receipt was called; when set, it supplies the message bytes at encode time.
        /// </summary>
        private Receipt _receipt;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDeliverSmBuilder Receipt(Receipt receipt)
        {
            // Receipt and message content exclude each other, since encoding replaces ShortMessage
            // with the receipt bytes.
            if (ShortMessage != null || MessageText != null)
            {
                throw new InvalidOperationException(StringTable.ejz(13558));
            }

            _receipt = receipt;
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDeliverSmBuilder NationalLanguageSingleShift(NationalLanguage value)
        {
            AddUserDataHeader(new NationalLanguageSingleShift(value));
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDeliverSmBuilder NationalLanguageLockingShift(NationalLanguage value)
        {
            AddUserDataHeader(new NationalLanguageLockingShift(value));
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override DeliverSm CreatePdu()
        {
            DeliverSm deliverSm = new DeliverSm();
            deliverSm.ServiceType = ServiceTypeValue;
            deliverSm.SourceAddress = SourceAddress;
            deliverSm.DestinationAddress = DestinationAddress;
            deliverSm.DataCoding = DataCoding;
            // RegisteredDelivery is not set here; this builder exposes no flags for it.
            return deliverSm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override DeliverSm[] EncodeSegments(EncodingMapper mapper)
        {
            if (_receipt != null)
            {
                // Uses the encoding mapped for DataCoding, so the same receipt can yield different
                // bytes under different codings.
                ShortMessage = _receipt.GetBytes(mapper.GetMappedEncoding(DataCoding));
                // Throws OverflowException if the receipt bytes exceed 65535.
                MessagePayloadLength = System.Convert.ToUInt16(ShortMessage.Length);
                Set(new Action<DeliverSm>(ApplyReceipt));
            }

            return base.EncodeSegments(mapper);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyReceipt(DeliverSm pdu)
        {
            // The message type and three TLVs identify this deliver_sm as a receipt for
            // _receipt.MessageId.
            pdu.MessageType = MessageTypes.SMSCDeliveryReceipt;
            pdu.Parameters.Add(new ReceiptedMessageIdParameter(_receipt.MessageId));
            pdu.Parameters.Add(new MessageStateParameter(_receipt.State));
            pdu.Parameters.Add(NetworkErrorCodeParameter.GSM(_receipt.ErrorCode));
        }
    }
}
