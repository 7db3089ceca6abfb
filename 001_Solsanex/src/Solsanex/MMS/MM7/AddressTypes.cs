/*
 * Distinguishes address kinds: number, RFC 2822 address, short code; Number is default.
 */
namespace Solsanex.MMS.MM7 
{
    public enum AddressTypes
    {
        Number,
        RFC2822Address,
        ShortCode
    }
}
