using Solsanex.SMPP;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;

namespace PduExtensions
{
    internal static class PduHelpers
    {
        internal static T CastResponse<T>(this SmppRequest<T> request) where T : SmppResponse
        {
            // An unlisted request type makes this null, and a response of another type makes the
            // cast throw.
            var response = (T)CreateResponse(request);
            return response;
        }

        internal static T CastResponseWithStatus<T>(this SmppRequest<T> request, CommandStatus status) where T : SmppResponse
        {
            // Throws when the request type has no response below, because the response is then
            // null.
            var response = request.CastResponse<T>();
            response.Header.Status = status;
            return response;
        }

        /// <summary>
        /// Returns null for request types not listed here.
        /// </summary>
        internal static SmppResponse CreateResponse(this object o)
        {
            SmppResponse response = null;

            var smppBind = o is Bind;
            if (smppBind)
                response = new BindResp(o as Bind);
            else if (o is UnBind)
                response = new UnBindResp(o as UnBind);
            else if (o is EnquireLink)
                response = new EnquireLinkResp(o as EnquireLink);
            else if (o is SubmitSm)
                response = new SubmitSmResp(o as SubmitSm);
            else if (o is SubmitMulti)
                response = new SubmitMultiResp(o as SubmitMulti);
            else if (o is QuerySm)
                response = new QuerySmResp(o as QuerySm);
            else if (o is CancelSm)
                response = new CancelSmResp(o as CancelSm);
            else if (o is DeliverSm)
                response = new DeliverSmResp(o as DeliverSm);
            else if (o is DataSm)
                response = new DataSmResp(o as DataSm);
            else if (o is ReplaceSm)
                response = new ReplaceSmResp(o as ReplaceSm);

            // The new response takes the request's connection so it goes back over the same link.
            // This only happens when a response was built.
            if (response != null)
                SetClient(response, GetClient(o));

            return response;
        }

        /// <summary>
        /// Only matching request and response pairs are linked. A mismatched pair is ignored
        /// without an error.
        /// </summary>
        internal static void SetRequest(this object o, object request)
        {
            if (request is Bind && o is BindResp)
                (o as BindResp).Request = request as Bind;
            if (request is UnBind && o is UnBindResp)
                (o as UnBindResp).Request = request as UnBind;
            if (request is EnquireLink && o is EnquireLinkResp)
                (o as EnquireLinkResp).Request = request as EnquireLink;
            if (request is SubmitSm && o is SubmitSmResp)
                (o as SubmitSmResp).Request = request as SubmitSm;
            if (request is SubmitMulti && o is SubmitMultiResp)
                (o as SubmitMultiResp).Request = request as SubmitMulti;
            if (request is QuerySm && o is QuerySmResp)
                (o as QuerySmResp).Request = request as QuerySm;
            if (request is CancelSm && o is CancelSmResp)
                (o as CancelSmResp).Request = request as CancelSm;
            if (request is DeliverSm && o is DeliverSmResp)
                (o as DeliverSmResp).Request = request as DeliverSm;
            if (request is DataSm && o is DataSmResp)
                (o as DataSmResp).Request = request as DataSm;
            if (request is ReplaceSm && o is ReplaceSmResp)
                (o as ReplaceSmResp).Request = request as ReplaceSm;
        }

        /// <summary>
        /// Throws if the object is not an SmppPDU.
        /// </summary>
        internal static object GetClient(object o) { return ((SmppPDU)o).Client; }
        internal static void SetClient(object o, object s) { ((SmppPDU)o).SetClient((SmppClientBase)s); }
    }
}
