/*
 * Internal contract exposing a Receipt that callers can read but not assign.
 */
using Solsanex.SMPP.Common;

namespace ReceiptContracts
{
    internal interface IReceiptHolder
    {
        Receipt Receipt { get; }
    }
}
