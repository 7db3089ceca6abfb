using Solsanex.SMPP.Common;
using Solsanex.SMPP.Encodings;
using Solsanex.SMPP.Headers;
using Solsanex.SMPP.PDU;
using Solsanex.SMPP.Parameters;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Solsanex.SMPP.Builders
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface ISubmitMultiBuilder : IBuilder<SubmitMulti>, ISourceAddressBuilder<ISubmitMultiBuilder>, IDestinationAddressBuilder<ISubmitMultiBuilder>,
        IParametersBuilder<ISubmitMultiBuilder>, IRegisteredDeliveryBuilder<ISubmitMultiBuilder>
    {
        /// <summary>
        /// Destination address(s) for the short message.
        /// </summary>
        /// <param name="destList">The list of destination addresses for the short message.  Sent only in case of multiple destinations</param>
        ISubmitMultiBuilder ToDestinations(IList<IAddress> destList);

        /// <summary>
        /// The short message is to be scheduled by the SMSC for delivery at a specific time.
        /// Only absolute time is supported.
        /// </summary>
        /// <param name="dateTime">Absolut date time when SMSC has to deliver the short message.</param>
        ISubmitMultiBuilder DeliverAt(DateTime dateTime);

        /// <summary>
        /// The short message is to be scheduled by the SMSC for delivery at a specific time.
        /// Only relative time is supported.
        /// </summary>
        /// <param name="timeSpan">Relative date time when SMSC has to deliver the short message.</param>
        ISubmitMultiBuilder DeliverIn(TimeSpan timeSpan);

        /// <summary>
        /// The short message is to be scheduled by the SMSC for expired at a specific time.
        /// Only absolute time is supported.
        /// </summary>
        /// <param name="dateTime">Absolut date time of expiration.</param>
        ISubmitMultiBuilder ExpireAt(DateTime dateTime);

        /// <summary>
        /// The short message is to be scheduled by the SMSC for expired at a specific time.
        /// Only relative time is supported.
        /// </summary>
        /// <param name="timeSpan">Relative date time of expiration.</param>
        ISubmitMultiBuilder ExpireIn(TimeSpan timeSpan);
        
        /// <summary>
        /// name of destination distribution list
        /// </summary>
        /// <param name="listName">The name of the distribution list the short message is to be sent to</param>
        ISubmitMultiBuilder ToListName(string listName);

        /// <summary>
        /// Store the required message text.
        /// </summary>
        /// <param name="messageText">The message text to send.</param>
        ISubmitMultiBuilder Text(string messageText);
        ISubmitMultiBuilder Data(byte[] byteArray);
        ISubmitMultiBuilder Coding(DataCodings dataCoding);
        ISubmitMultiBuilder ServiceType(string type);
        /// <summary>
        /// The default of ushort.MaxValue (65535) is the largest payload the field can hold.
        /// </summary>
        ISubmitMultiBuilder MessageInPayload(ushort messageSize = ushort.MaxValue);
        ISubmitMultiBuilder ConcatenationInUDH();
        ISubmitMultiBuilder ConcatenationInUDH(byte referenceNumber);
        ISubmitMultiBuilder ConcatenationInSAR();
        ISubmitMultiBuilder ConcatenationInSAR(byte referenceNumber);
        ISubmitMultiBuilder NationalLanguageSingleShift(NationalLanguage language);
        ISubmitMultiBuilder NationalLanguageLockingShift(NationalLanguage language);
        ISubmitMultiBuilder AddUserDataHeader(UserDataHeader header);
        ISubmitMultiBuilder Set(Action<SubmitMulti> action);
    }
}
