/*
 * Fluent contract for building DeliverSm PDUs, with each method returning the builder so calls can
 * chain until Create from IBuilder<DeliverSm>. It shares the address and optional-parameter
 * setters. Unlike the submit and data builders, it does not extend IRegisteredDeliveryBuilder,
 * though a Receipt can be attached instead. Content can be text or raw bytes, with settings for
 * coding, payload placement, concatenation, national language shifts and extra user data headers.
 */
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Encodings;
using Solsanex.SMPP.Headers;
using Solsanex.SMPP.PDU;
using Solsanex.SMPP.Parameters;
using System;
using System.ComponentModel;

namespace Solsanex.SMPP.Builders
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IDeliverSmBuilder : IBuilder<DeliverSm>, ISourceAddressBuilder<IDeliverSmBuilder>, IDestinationAddressBuilder<IDeliverSmBuilder>,
        IParametersBuilder<IDeliverSmBuilder>
    {
        /// <summary>
        /// Store the required message text.
        /// </summary>
        /// <param name="messageText">The message text to send.</param>
        IDeliverSmBuilder Text(string messageText);
        IDeliverSmBuilder Data(byte[] byteArray);
        IDeliverSmBuilder Coding(DataCodings dataCoding);
        IDeliverSmBuilder ServiceType(string type);
        IDeliverSmBuilder MessageInPayload(ushort messageSize = ushort.MaxValue);
        /// <summary>
        /// The parameterless concatenation overloads take no reference number from the caller,
        /// while the byte overloads let the caller set one from 0 to 255.
        /// </summary>
        IDeliverSmBuilder ConcatenationInUDH();
        IDeliverSmBuilder ConcatenationInUDH(byte referenceNumber);
        IDeliverSmBuilder ConcatenationInSAR();
        IDeliverSmBuilder ConcatenationInSAR(byte referenceNumber);
        IDeliverSmBuilder Receipt(Receipt deliveryReceipt);
        /// <summary>
        /// Single and locking shifts both take the NationalLanguage enum, whose values run from
        /// Default 0 to Urdu 13.
        /// </summary>
        IDeliverSmBuilder NationalLanguageSingleShift(NationalLanguage language);
        IDeliverSmBuilder NationalLanguageLockingShift(NationalLanguage language);
        IDeliverSmBuilder AddUserDataHeader(UserDataHeader header);
        IDeliverSmBuilder Set(Action<DeliverSm> action);
    }
}
