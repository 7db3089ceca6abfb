/*
 * Fluent contract for building DataSm PDUs, where every method returns IDataSmBuilder so calls can
 * chain, and Create from IBuilder<DataSm> yields the finished array. It combines the shared
 * source, destination, optional-parameter and registered-delivery setters with content, coding,
 * payload and receipt settings.
 */
using Solsanex.SMPP.PDU;
using System;
using System.ComponentModel;

namespace Solsanex.SMPP.Builders
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IDataSmBuilder : IBuilder<DataSm>, ISourceAddressBuilder<IDataSmBuilder>, IDestinationAddressBuilder<IDataSmBuilder>,
        IParametersBuilder<IDataSmBuilder>, IRegisteredDeliveryBuilder<IDataSmBuilder>
    {
        /// <summary>
        /// Store the required message text.
        /// </summary>
        /// <param name="messageText">The message text to send.</param>
        IDataSmBuilder Text(string messageText);
        IDataSmBuilder Data(byte[] byteArray);
        IDataSmBuilder Coding(Common.DataCodings dataCoding);
        IDataSmBuilder ServiceType(string type);
        IDataSmBuilder MessageInPayload(ushort messageSize = ushort.MaxValue);
        /// <summary>
        /// Only the SAR form with a caller-given reference number is declared here, while the
        /// submit and deliver builders also offer UDH concatenation.
        /// </summary>
        IDataSmBuilder ConcatenationInSAR(byte referenceNumber);
        IDataSmBuilder Receipt(Common.Receipt deliveryReceipt);
        IDataSmBuilder Set(Action<PDU.DataSm> action);
    }
}
