namespace Solsanex.SMPP.Builders
{
    using Solsanex.SMPP.Buffers;
    using Solsanex.SMPP.Multimedia;
    using System;

    /// <summary>
    /// m-delivery-ind (OMA MMS encapsulation): the delivery report of a sent message.
    /// </summary>
    internal class MMSDeliveryBuilder : MMSBuilder
    {
        private readonly MMSDelivery delivery;

        public MMSDeliveryBuilder(MMSDelivery delivery)
        {
            this.delivery = delivery;
        }

        protected override void WriteMessage(PduWriter writer)
        {
            // X-Mms-Message-Type m-delivery-ind, X-Mms-MMS-Version, Message-ID, To
            writer.WriteBytes(new byte[] { 0x8C, 0x86, 0x8D, Version(delivery.Version), 0x8B });
            writer.WriteBytes(TextString(delivery.MessageId));
            writer.WriteByte(0x97);
            writer.WriteBytes(EncodedString(delivery.To));

            // Date: seconds since 1970-01-01 UTC; X-Mms-Status
            writer.WriteByte(0x85);
            writer.WriteBytes(LongInteger((long)(delivery.Date.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds));
            writer.WriteBytes(new byte[] { 0x95, (byte)delivery.Status });
        }
    }
}
