/*
 * Exposes a base character table and an extension table for GSM text.
 */
namespace Solsanex.SMPP.Encodings
{
    public interface IGSMCharsetMap
    {
        char[] CharacterSet { get; }
        char[] ExtensionSet { get; }
    }
}
