/*
 * A marker subtype of the base message with no members of its own.
 */
namespace Solsanex.MMS.MM7
{
    public class GenericRequest : GenericMessage
    {
    }
}
