/*
 * Lists top-level MIME media types; Null is zero, hence the default value.
 */
namespace Solsanex.MMS.MIME
{
    internal enum MimeMediaType
    {
        Null,
        Text,
        Image,
        Audio,
        Video,
        Application,
        Multipart,
        Message
    }
}
