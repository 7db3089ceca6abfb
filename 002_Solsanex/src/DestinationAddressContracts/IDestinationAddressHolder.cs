/*
 * Internal contract for getting and replacing one destination SmeAddress.
 */
using Solsanex.SMPP.Common;

namespace DestinationAddressContracts
{
    internal interface IDestinationAddressHolder
    {
        SmeAddress DestinationAddress { get; set; }
    }
}
