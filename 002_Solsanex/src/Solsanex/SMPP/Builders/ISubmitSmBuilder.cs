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
    public interface ISubmitSmBuilder : IBuilder<SubmitSm>, ISourceAddressBuilder<ISubmitSmBuilder>, IDestinationAddressBuilder<ISubmitSmBuilder>,
        IParametersBuilder<ISubmitSmBuilder>, IRegisteredDeliveryBuilder<ISubmitSmBuilder>
    {
        /// <summary>
        /// The short message is to be scheduled by the SMSC for delivery at a specific time.
        /// Only absolute time is supported.
        /// </summary>
        /// <param name="dateTime">Absolut date time when SMSC has to deliver the short message.</param>
        ISubmitSmBuilder DeliverAt(DateTime dateTime);

        /// <summary>
        /// The short message is to be scheduled by the SMSC for delivery at a specific time.
        /// Only relative time is supported.
        /// </summary>
        /// <param name="timeSpan">Relative date time when SMSC has to deliver the short message.</param>
        ISubmitSmBuilder DeliverIn(TimeSpan timeSpan);

        /// <summary>
        /// The short message is to be scheduled by the SMSC for expired at a specific time.
        /// Only absolute time is supported.
        /// </summary>
        /// <param name="dateTime">Absolut date time of expiration.</param>
        ISubmitSmBuilder ExpireAt(DateTime dateTime);

        /// <summary>
        /// The short message is to be scheduled by the SMSC for expired at a specific time.
        /// Only relative time is supported.
        /// </summary>
        /// <param name="timeSpan">Relative date time of expiration.</param>
        ISubmitSmBuilder ExpireIn(TimeSpan timeSpan);
        
        /// <summary>
        /// Store the required message text.
        /// </summary>
        /// <param name="messageText">The message text to send.</param>
        ISubmitSmBuilder Text(string messageText);
        ISubmitSmBuilder Data(byte[] byteArray);
        ISubmitSmBuilder Coding(DataCodings dataCoding);
        ISubmitSmBuilder ServiceType(string type);
        /// <summary>
        /// Protocol identifier byte goes into the protocol_id field unchanged.
        /// </summary>
        ISubmitSmBuilder ProtocolIdentifier(byte pid);
        /// <summary>
        /// Payload mode skips splitting, so UDH and SAR concatenation have no effect on the result.
        /// </summary>
        ISubmitSmBuilder MessageInPayload(ushort messageSize = ushort.MaxValue);
        ISubmitSmBuilder ConcatenationInUDH();
        ISubmitSmBuilder ConcatenationInUDH(byte referenceNumber);
        ISubmitSmBuilder ConcatenationInSAR();
        ISubmitSmBuilder ConcatenationInSAR(byte referenceNumber);
        ISubmitSmBuilder NationalLanguageSingleShift(NationalLanguage language);
        ISubmitSmBuilder NationalLanguageLockingShift(NationalLanguage language);
        ISubmitSmBuilder AddUserDataHeader(UserDataHeader header);
        ISubmitSmBuilder Set(Action<SubmitSm> action);
    }
}
