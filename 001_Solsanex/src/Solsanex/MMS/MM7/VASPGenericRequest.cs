/*
 * Request type that adds a sender identification to the generic MM7 request.
 */
#pragma warning disable 1591

namespace Solsanex.MMS.MM7
{
    public class VASPGenericRequest : GenericRequest
    {
        
        public SenderID SenderIdentification { get; set; }

        public VASPGenericRequest()
        {
        }
    }

}
