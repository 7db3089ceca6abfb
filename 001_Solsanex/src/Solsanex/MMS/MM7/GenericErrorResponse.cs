/*
 * A response subtype that adds nothing and inherits the status and version defaults.
 */
namespace Solsanex.MMS.MM7
{
    public class GenericErrorResponse : GenericResponse
    {
        public GenericErrorResponse() 
        { 
        }
    }
}
