/*
 * Lists header encodings: quoted-printable, Base64, none, plus an Unknown member.
 */
namespace Solsanex.MMS.MIME
{
    internal enum HeaderEncodingType
    {
        QuotedPrintable,
        Base64,
        None,
        Unknown
    }
}
