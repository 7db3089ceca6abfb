/*
 * Response to an MM7 submit request that carries the message identifier. The constructor that
 * takes a request keeps it and copies its transaction ID and MM7 version, so the response matches
 * that request.
 */
#pragma warning disable 1591

namespace Solsanex.MMS.MM7
{
    public class SubmitResponse : GenericResponse
    {
        private string _messageId;


        public string MessageID
        {
            get => _messageId;
            set
            {
                _messageId = value;
            }
        }

        public SubmitResponse()
        {

        }

        public SubmitResponse(SubmitRequest request)
        {
            Request = request;
            TransactionID = request.TransactionID;
            MM7Version = request.MM7Version;
        }

        public SubmitRequest Request { get; }

       
    }
}
