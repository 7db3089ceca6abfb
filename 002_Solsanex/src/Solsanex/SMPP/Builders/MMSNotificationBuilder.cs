namespace Solsanex.SMPP.Builders
{
    using Solsanex.SMPP.Buffers;
    using Solsanex.SMPP.Multimedia;

    /// <summary>
    /// m-notification-ind (OMA MMS encapsulation): tells the handset where to fetch a message.
    /// </summary>
    internal class MMSNotificationBuilder : MMSBuilder
    {
        private readonly MMSNotification notification;

        public MMSNotificationBuilder(MMSNotification notification)
        {
            this.notification = notification;
        }

        /// <summary>
        /// Header order is fixed: message type, transaction id and version first, then the optional
        /// fields, then class, size, expiry and content location last.
        /// </summary>
        protected override void WriteMessage(PduWriter writer)
        {
            // X-Mms-Message-Type m-notification-ind, X-Mms-Transaction-ID, X-Mms-MMS-Version
            writer.WriteBytes(new byte[] { 0x8C, 0x82, 0x98 });
            writer.WriteBytes(TextString(notification.TransactionId));
            // 0x8D is X-Mms-MMS-Version, and Version() supplies its one-byte value.
            writer.WriteBytes(new byte[] { 0x8D, Version(notification.Version) });

            // From, Subject and Delivery-Report are written only when set.
            if (notification.From != null)
            {
                // From: value-length, Address-present-token, encoded-string
                byte[] from = EncodedString(notification.From);
                writer.WriteByte(0x89);
                // The value-length also counts the Address-present token, hence the + 1.
                writer.WriteBytes(ValueLength(from.Length + 1));
                writer.WriteByte(0x80);
                writer.WriteBytes(from);
            }

            if (notification.Subject != null)
            {
                writer.WriteByte(0x96);
                writer.WriteBytes(EncodedString(notification.Subject));
            }

            if (notification.DeliveryReport.HasValue)
            {
                // X-Mms-Delivery-Report: Yes 0x80, No 0x81
                writer.WriteBytes(new byte[] { 0x86, (byte)(notification.DeliveryReport.Value ? 0x80 : 0x81) });
            }

            // X-Mms-Message-Class (Personal unless set), X-Mms-Message-Size
            MMSMessageClass messageClass = notification.MessageClass == 0 ? MMSMessageClass.Personal : notification.MessageClass;
            // 0x8E opens X-Mms-Message-Size, and the long integer written next is its value.
            writer.WriteBytes(new byte[] { 0x8A, (byte)messageClass, 0x8E });
            writer.WriteBytes(LongInteger(notification.MessageSize));

            // X-Mms-Expiry: value-length, Relative-token, seconds
            byte[] expiry = LongInteger((long)notification.Expiry.TotalSeconds);
            writer.WriteByte(0x88);
            // The + 1 covers the Relative token written before the seconds.
            writer.WriteBytes(ValueLength(expiry.Length + 1));
            writer.WriteByte(0x81);
            writer.WriteBytes(expiry);

            // X-Mms-Content-Location
            writer.WriteByte(0x83);
            writer.WriteBytes(TextString(notification.ContentLocation));
        }
    }
}
