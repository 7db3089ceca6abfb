/*
 * A message with a status; each new response gets a default status instance.
 */
namespace Solsanex.MMS.MM7
{
    public class GenericResponse : GenericMessage
    {
        public ResponseStatus Status { get; set; }

        public GenericResponse()
        {
            this.Status = new ResponseStatus();
        }
    }
}
