/*
 * Turns the accumulated builder settings into an array of PDUs, using either a client or an
 * encoding mapper.
 */
using Solsanex.SMPP.Common;
using System.ComponentModel;

namespace Solsanex.SMPP.Builders
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IBuilder<T>
    {
        T[] Create(SmppClientBase client);
        T[] Create(EncodingMapper encodingMapper);
    }
}
