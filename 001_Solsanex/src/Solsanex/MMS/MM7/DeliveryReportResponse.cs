/*
 * A response that keeps the delivery report request it answers and copies that request's
 * transaction ID and MM7 version, so the reply matches it.
 */
namespace Solsanex.MMS.MM7
{
    public class DeliveryReportResponse : GenericResponse
    {
        private readonly DeliveryReportRequest _request;

        public DeliveryReportResponse() { }

        public DeliveryReportResponse(DeliveryReportRequest request)
        {
            _request = request;
            // The request must not be null here; the parameterless constructor leaves Request null
            // instead.
            this.TransactionID = request.TransactionID;
            this.MM7Version = request.MM7Version;
        }

        public DeliveryReportRequest Request { get { return _request; } }
    }
}
