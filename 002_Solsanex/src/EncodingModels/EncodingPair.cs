/*
 * Holds a primary text encoding and its packed counterpart together.
 */
namespace EncodingModels
{
    internal class EncodingPair
    {
        public System.Text.Encoding PrimaryEncoding;
        public System.Text.Encoding PackedEncoding;
    }
}
