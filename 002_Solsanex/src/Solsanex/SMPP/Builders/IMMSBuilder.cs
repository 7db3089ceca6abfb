namespace Solsanex.SMPP.Builders
{
    using Solsanex.SMPP.Common;
    using Solsanex.SMPP.PDU;
    using System;

    /// <summary>
    /// Defines a builder for building <see cref="SubmitSm"/> PDU, to be delivered as MMS.
    /// </summary>
    public interface IMMSBuilder : IBuilder<SubmitSm>
    {
        /// <summary>
        /// Sets the sender application destination, from where the message request was originated.
        /// </summary>
        /// <param name="type">The general category of the application type.</param>
        IMMSBuilder ServiceType(string type);

        /// <summary>
        /// Sets the source address (SME address).
        /// </summary>
        /// <param name="sourceAddr">The address representing the originator of the message.</param>
        IMMSBuilder From(string sourceAddr);

        /// <summary>
        /// Sets the source address (SME address).
        /// </summary>
        /// <param name="sourceAddr">The address representing the originator of the message.</param>
        /// <param name="ton">The value specifying the Type of Number.</param>
        /// <param name="npi">The value specifying the Numbering Plan Indicator.</param>
        IMMSBuilder From(string sourceAddr, AddressTON ton, AddressNPI npi);

        /// <summary>
        /// Sets the destination address (SME address).
        /// </summary>
        /// <param name="destAddr">The address representing the destination of the message.</param>
        IMMSBuilder To(string destAddr);

        /// <summary>
        /// Sets the destination address (SME address).
        /// </summary>
        /// <param name="destAddr">The address representing the destination of the message.</param>
        /// <param name="ton">The value specifying the Type of Number.</param>
        /// <param name="npi">The value specifying the Numbering Plan Indicator.</param>
        IMMSBuilder To(string destAddr, AddressTON ton, AddressNPI npi);

        /// <summary>
        /// The transaction ID used to identify submit and delivery receipt messages.
        /// </summary>
        /// <param name="id">The transaction ID.</param>
        IMMSBuilder TransactionId(byte id);

        /// <summary>
        /// Specifies the time and date at which the message delivery should be first attempted.
        /// </summary>
        /// <param name="dateTime">The date and time in UTC when the message should be delivered.</param>
        IMMSBuilder DeliverAt(DateTime dateTime);

        /// <summary>
        /// Specifies the delay after which the message delivery should be first attempted.
        /// </summary>
        /// <param name="timeSpan">The delay, after which message should be delivered.</param>
        IMMSBuilder DeliverIn(TimeSpan timeSpan);

        /// <summary>
        /// Specifies the time at which the message, if undelivered, 
        /// should be deleted from the data base.
        /// </summary>
        /// <param name="dateTime">The time and date of the message expire.</param>
        IMMSBuilder ExpireAt(DateTime dateTime);

        /// <summary>
        /// Specifies the delay after which the message, if undelivered, should be deleted from the data base.
        /// </summary>
        /// <param name="timeSpan">The delay after which the message should be deleted.</param>
        IMMSBuilder ExpireIn(TimeSpan timeSpan);
    }
}
