/*
 * Internal contract for getting and replacing one source SmeAddress.
 */
using Solsanex.SMPP.Common;

namespace SourceAddressContracts
{
    internal interface ISourceAddressHolder
    {
        SmeAddress SourceAddress { get; set; }
    }
}
