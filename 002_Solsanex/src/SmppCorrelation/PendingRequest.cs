/*
 * Tracks a single outgoing SMPP request until it is settled by a response, a lost connection, an
 * unknown error or a timeout. Each settling method sets Response and Outcome and then calls
 * Complete. Complete signals a manual-reset event so that any thread blocked in Wait is released,
 * and then raises Completed. When a real response can't be used, the response is built from the
 * request with a client-side status code. MarkSent only records that the request went out and
 * returns the same instance, so calls can be chained.
 */
using System;
using System.Threading;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;

namespace SmppCorrelation
{
    [global::System.ComponentModel.LicenseProvider(typeof(global::qgxYdkeVJknOJS6nmKT.SmppLicenseProvider))]
    class PendingRequest
    {
        /// <summary>
        /// A new Guid is generated for each instance in the constructor.
        /// </summary>
        public System.Guid Id;
        public Solsanex.SMPP.PDU.SmppRequest Request;
        public Solsanex.SMPP.PDU.SmppResponse Response;
        public System.DateTime Timestamp;
        public Solsanex.SMPP.Common.CorrelationStatus Outcome;
        /// <summary>
        /// Starts unsignalled. Because it is a manual-reset event it stays signalled after
        /// Complete, so every later Wait call returns true at once.
        /// </summary>
        private readonly System.Threading.ManualResetEvent completedEvent;
        private bool sent;

        public event System.Action<PendingRequest> Completed;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal PendingRequest(SmppRequest request)
        {
            Id = global::System.Guid.NewGuid();
            Request = request;
            completedEvent = new global::System.Threading.ManualResetEvent(false);
        }

        internal bool Sent
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return sent; }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool Wait(System.TimeSpan timeout) {
            // Returns false if the timeout runs out before any of the settling methods has called
            // Complete.
            return completedEvent.WaitOne(timeout, false);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetResponse(SmppResponse response) {
            // A generic nack is not kept; it is replaced by a response built from the request with
            // a client-side status.
            if (response is GenericNack)
            {
                Response = Solsanex.SMPP.PDU.SmppRequest.UdOIjkG8Qu(Request);
                Response.Status = CommandStatus.SMPPCLIENT_GENERIC_NACK;
            }
            else if (!Request.CorrespondTo(response))
            {
                Response = Solsanex.SMPP.PDU.SmppRequest.UdOIjkG8Qu(Request);
                Response.Status = CommandStatus.SMPPCLIENT_UNEXPRESP;
            }
            else
            {
                Response = response;
            }

            // Links the response to the request in all three branches, including the ones where
            // the response was built here.
            Solsanex.SMPP.PDU.SmppResponse.SetRequestForResponse(Response, Request);

            // Outcome is Success even for a nack or a mismatch; those cases show up only in
            // Response.Status.
            Outcome = CorrelationStatus.Success;
            Complete();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Complete() {
            // The event is signalled before the handlers run, and the handlers run on whichever
            // thread calls Complete.
            completedEvent.Set();
            if (Completed != null)
            {
                Completed(this);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void FailNoConnection() {
            Response = Solsanex.SMPP.PDU.SmppRequest.UdOIjkG8Qu(Request);
            // Status is set only if the helper returns a response, but Outcome is set and Complete
            // is called either way.
            if (Response != null) Response.Status = CommandStatus.SMPPCLIENT_NOCONN;
            Outcome = CorrelationStatus.Disconnect;
            Complete();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void FailUnknown() {
            Response = Solsanex.SMPP.PDU.SmppRequest.UdOIjkG8Qu(Request);
            if (Response != null) Response.Status = CommandStatus.SMPPCLIENT_UNKNOWNERROR;
            // Uses the same Disconnect outcome as FailNoConnection; the two differ only in Status.
            Outcome = CorrelationStatus.Disconnect;
            Complete();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void FailTimeout() {
            Response = Solsanex.SMPP.PDU.SmppRequest.UdOIjkG8Qu(Request);
            if (Response != null) Response.Status = CommandStatus.SMPPCLIENT_RCVTIMEOUT;
            Outcome = CorrelationStatus.Timeout;
            Complete();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal PendingRequest MarkSent()
        {
            // Nothing here ever sets this back to false.
            sent = true;
            return this;
        }

        static PendingRequest()
        {
            global::System.ComponentModel.LicenseManager.Validate(typeof(PendingRequest));
        }
    }
}
