using System.Threading.Tasks;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;
using PduExtensions;

namespace App.Smpp
{
    class PendingRequest : TaskCompletionSource<SmppResponse>
    {
        readonly SmppRequest _Request;

        public SmppRequest GetRequest() { return _Request; }

        /// <summary>
        /// The request is passed as the task's AsyncState, so it can be read back from the Task as
        /// well as through GetRequest.
        /// </summary>
        public PendingRequest(SmppRequest request)
            : base(request)
        {
            _Request = request;
        }

        public void SetResponse(SmppResponse response)
        {
            // A generic_nack, or a reply of another command, is replaced by a response built for
            // this request carrying a client status, so the caller always gets the typed response.
            if (response is GenericNack)
            {
                response = PduHelpers.CreateResponse(GetRequest());
                response.Header.Status = CommandStatus.SMPPCLIENT_GENERIC_NACK;
            }
            else if (response.Header.Command != SmppRequest.GetResponseCommand(GetRequest().Header.Command))
            {
                response = PduHelpers.CreateResponse(GetRequest());
                response.Header.Status = CommandStatus.SMPPCLIENT_UNEXPRESP;
            }

            // The response is linked to its request before the task completes, so continuations
            // always see the link set.
            PduHelpers.SetRequest(response, GetRequest());
            // TrySetResult ignores a second response for the same request instead of throwing.
            TrySetResult(response);
        }
    }
}
