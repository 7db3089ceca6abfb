/*
 * Builds the matching SMPP response object for an incoming request and keeps the request, response
 * and client connection linked together. CreateResponse picks the response class from the
 * request's runtime type, builds it from the request, and gives it the same client as the request.
 * CastResponse and CastResponseWithStatus wrap this for typed SmppRequest<T> callers, and the
 * second also sets the header status. SetRequest links an existing response back to its request.
 */
using Solsanex.SMPP;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;

namespace PduExtensions
{
    internal static class PduHelpers
    {
        /// <summary>
        /// The cast throws InvalidCastException if the mapped response class is not T, and yields
        /// null when the request type has no mapping.
        /// </summary>
        internal static T CastResponse<T>(this SmppRequest<T> request) where T : SmppResponse
        {
            return (T)CreateResponse(request);
        }

        /// <summary>
        /// The status is written onto the header after the response is built, so it replaces any
        /// status the constructor set.
        /// </summary>
        internal static T CastResponseWithStatus<T>(this SmppRequest<T> request, CommandStatus status) where T : SmppResponse
        {
            var response = request.CastResponse<T>();
            response.Header.Status = status;
            return response;
        }

        /// <summary>
        /// Only the ten listed request types are mapped; any other object leaves response null and
        /// is returned as null.
        /// </summary>
        internal static SmppResponse CreateResponse(this object request)
        {
            SmppResponse response = null;

            if (request is Bind)
                response = new BindResp(request as Bind);
            else if (request is UnBind)
                response = new UnBindResp(request as UnBind);
            else if (request is EnquireLink)
                response = new EnquireLinkResp(request as EnquireLink);
            else if (request is SubmitSm)
                response = new SubmitSmResp(request as SubmitSm);
            else if (request is SubmitMulti)
                response = new SubmitMultiResp(request as SubmitMulti);
            else if (request is QuerySm)
                response = new QuerySmResp(request as QuerySm);
            else if (request is CancelSm)
                response = new CancelSmResp(request as CancelSm);
            else if (request is DeliverSm)
                response = new DeliverSmResp(request as DeliverSm);
            else if (request is DataSm)
                response = new DataSmResp(request as DataSm);
            else if (request is ReplaceSm)
                response = new ReplaceSmResp(request as ReplaceSm);

            // The client is copied only for mapped types, so GetClient never runs on an
            // unrecognised object here.
            if (response != null)
                SetClient(response, GetClient(request));

            return response;
        }

        /// <summary>
        /// Each check is independent, and Request is set only when both types belong to the same
        /// pair; any other combination leaves the response unchanged.
        /// </summary>
        internal static void SetRequest(this object response, object request)
        {
            if (request is Bind && response is BindResp)
                (response as BindResp).Request = request as Bind;
            if (request is UnBind && response is UnBindResp)
                (response as UnBindResp).Request = request as UnBind;
            if (request is EnquireLink && response is EnquireLinkResp)
                (response as EnquireLinkResp).Request = request as EnquireLink;
            if (request is SubmitSm && response is SubmitSmResp)
                (response as SubmitSmResp).Request = request as SubmitSm;
            if (request is SubmitMulti && response is SubmitMultiResp)
                (response as SubmitMultiResp).Request = request as SubmitMulti;
            if (request is QuerySm && response is QuerySmResp)
                (response as QuerySmResp).Request = request as QuerySm;
            if (request is CancelSm && response is CancelSmResp)
                (response as CancelSmResp).Request = request as CancelSm;
            if (request is DeliverSm && response is DeliverSmResp)
                (response as DeliverSmResp).Request = request as DeliverSm;
            if (request is DataSm && response is DataSmResp)
                (response as DataSmResp).Request = request as DataSm;
            if (request is ReplaceSm && response is ReplaceSmResp)
                (response as ReplaceSmResp).Request = request as ReplaceSm;
        }

        /// <summary>
        /// This throws InvalidCastException when pdu is not an SmppPDU.
        /// </summary>
        internal static object GetClient(object pdu) { return ((SmppPDU)pdu).Client; }
        /// <summary>
        /// A null client passes through the cast unchanged.
        /// </summary>
        internal static void SetClient(object pdu, object client) { ((SmppPDU)pdu).SetClient((SmppClientBase)client); }
    }
}
