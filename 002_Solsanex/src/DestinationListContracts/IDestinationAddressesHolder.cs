/*
 * Internal contract holding a replaceable IList<IAddress>, which is the list type
 * ISubmitMultiBuilder.ToDestinations accepts.
 */
using Solsanex.SMPP.Common;
using System.Collections.Generic;

namespace DestinationListContracts
{
    internal interface IDestinationAddressesHolder
    {
        IList<IAddress> DestinationAddresses { get; set; }
    }
}
