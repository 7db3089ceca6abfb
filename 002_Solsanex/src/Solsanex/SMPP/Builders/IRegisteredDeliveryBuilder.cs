using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.Builders
{
    public interface IRegisteredDeliveryBuilder<TBuilder>
    {
        /// <summary>
        /// Request an SMSC delivery receipt.
        /// </summary>
        /// <param name="receiptRequest">The SMSC delivery receipt. By default a delivery receipt is requested for both success and failure outcomes.</param>
        TBuilder DeliveryReceipt(SMSCDeliveryReceipt receiptRequest = SMSCDeliveryReceipt.SuccessOrFailure);

        /// <summary>
        /// Request an SME delivery acknowledgement.
        /// </summary>
        /// <param name="smeAcknowledgement">The SME acknowledgement flags.</param>
        TBuilder Acknowledgement(SMEAcknowledgement smeAcknowledgement);

        /// <summary>
        /// Request an intermediate notification.
        /// </summary>
        TBuilder IntermediateNotification();
    }
}
