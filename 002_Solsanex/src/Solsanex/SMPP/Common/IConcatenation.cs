/*
 * Exposes an object's Concatenation value for reading only, with no setter.
 */
namespace Solsanex.SMPP.Common
{
    public interface IConcatenation
    {
        Concatenation Concatenation { get; }
    }
}
