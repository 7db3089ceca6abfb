/*
 * Wraps an MMS notification or delivery in a matching builder, creating a new one per call,
 * returned through the shared builder interface.
 */
using Solsanex.SMPP.Multimedia;

namespace Solsanex.SMPP
{
    public static class MMS
    {
        public static Builders.IMMSBuilder Notification(MMSNotification notification) => new Builders.MMSNotificationBuilder(notification);
        public static Builders.IMMSBuilder Delivery(MMSDelivery delivery) => new Builders.MMSDeliveryBuilder(delivery);
    }
}
