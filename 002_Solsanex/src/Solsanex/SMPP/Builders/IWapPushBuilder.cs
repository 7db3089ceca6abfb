/*
 * Fluent contract for WAP push messages that builds SubmitSm PDUs through IBuilder<SubmitSm>.
 * Unlike the other builders, it declares its own From and To with no SmeAddress overloads, and it
 * has no text, data or coding setters. Content comes from TransactionId, Title and Url, and
 * scheduling comes from the DeliverAt, DeliverIn, ExpireAt and ExpireIn pairs.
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
    public interface IWapPushBuilder : IBuilder<SubmitSm>
    {
        IWapPushBuilder ServiceType(string type);
        IWapPushBuilder From(string sourceAddr);
        IWapPushBuilder From(string sourceAddr, AddressTON ton, AddressNPI npi);
        IWapPushBuilder To(string destAddr);
        IWapPushBuilder To(string destAddr, AddressTON ton, AddressNPI npi);
        /// <summary>
        /// The transaction id is a single byte, so it ranges from 0 to 255.
        /// </summary>
        IWapPushBuilder TransactionId(byte id);
        IWapPushBuilder Title(string urlTitle);
        IWapPushBuilder Url(string pushUrl);
        IWapPushBuilder DeliverAt(DateTime dateTime);
        IWapPushBuilder DeliverIn(TimeSpan timeSpan);
        IWapPushBuilder ExpireAt(DateTime dateTime);
        IWapPushBuilder ExpireIn(TimeSpan timeSpan);
    }
}
