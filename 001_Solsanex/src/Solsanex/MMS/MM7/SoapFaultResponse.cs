/*
 * Holds a SOAP fault's code, text, actor and detail strings as an MM7 error response.
 */
using System.Xml.Serialization;

namespace Solsanex.MMS.MM7 {
    public class SoapFaultResponse:GenericErrorResponse {
        public SoapFaultResponse() {
            // Each new instance starts with status 4005, whatever fault fields are set later.
            Status = new ResponseStatus(4005);
        }
        public string faultcode { get; set; }
        public string faultstring { get; set; }
        public string faultactor { get; set; }
        public string detail { get; set; }
    }
}
