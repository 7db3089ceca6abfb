/*
 * Internal contract exposing a read-only DataCodings value, with no setter.
 */
using Solsanex.SMPP.Common;

namespace CodingContracts
{
    internal interface IDataCodingProvider
    {
        DataCodings DataCoding { get; }
    }
}
