/*
 * Pairs byte-array Encode and Decode operations with a string Label for each transform.
 */
namespace Solsanex.MMS.Codec
{
    internal interface IByteTransform
    {
        byte[] Encode(byte[] data);
        byte[] Decode(byte[] data);
        string Label();
    }
}
