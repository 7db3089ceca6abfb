/*
 * Each call returns the next uint sequence number or byte reference number.
 */
namespace Solsanex.SMPP.Common
{
    public interface ISequenceGenerator
    {
        uint NextSequenceNumber();
        byte NextReferenceNumber();
    }
}
