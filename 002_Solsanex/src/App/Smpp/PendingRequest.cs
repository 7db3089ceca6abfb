using System.Threading.Tasks;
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
            // The response is linked to its request before the task completes, so continuations
            // always see the link set.
            PduHelpers.SetRequest(response, GetRequest());
            // TrySetResult ignores a second response for the same request instead of throwing.
            TrySetResult(response);
        }
    }
}
