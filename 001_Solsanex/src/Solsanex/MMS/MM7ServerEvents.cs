/*
 * Holds replaceable handler delegates for incoming MM7 requests, plus virtual methods that forward
 * each request kind to its delegate. By default, the Submit, Deliver, DeliveryReport and
 * ReadReplyReport handlers log a warning and throw an MM7Exception with an UnsupportedOperation
 * status. Authentication throws NotSupportedException by default. Behaviour can be supplied by
 * assigning the public properties or by subclassing and overriding the virtual methods.
 */
using System;
using Solsanex.MMS.Logging;
using MM7ResponseStatus = Solsanex.MMS.MM7.ResponseStatus;

namespace Solsanex.MMS
{
    using System.Threading.Tasks;
    using MM7;

    public class MM7ServerEvents
    {
        /// <summary>
        /// The default lambda is not async, so it throws at call time rather than returning a
        /// faulted task; a caller awaiting SubmitRequest sees the exception before any task exists.
        /// </summary>
        public Func<SubmitReqEventArgs, Task<SubmitResponse>> OnSubmitRequest { get; set; } = args =>
        {
            args.Server.Logger.Warn("OnSubmitRequest event is not implemented");
            // The message names VASP only when ServerMode is VASP; every other mode is reported as
            // MMSC.
            throw new MM7Exception(MM7ResponseStatus.UnsupportedOperation(args.Server.ServerMode == MM7ServerMode.VASP
                ? "Submit not implemented for VASP"
                : "Submit not implemented for MMSC")
            );
        };

        public Func<DeliverReqEventArgs, Task<DeliverResponse>> OnDeliverRequest { get; set; } = args =>
        {
            args.Server.Logger.Warn("OnDeliverRequest event is not implemented");
            throw new MM7Exception(MM7ResponseStatus.UnsupportedOperation(args.Server.ServerMode == MM7ServerMode.VASP
                ? "Deliver not implemented for VASP"
                : "Deliver not implemented for MMSC")
            );
        };
        
        public Func<DeliveryReportRequestEventArgs, Task<DeliveryReportResponse>> OnDeliveryReport { get; set; } =
            args =>
            {
                args.Server.Logger.Warn("OnDeliveryReport event is not implemented");
                throw new MM7Exception(MM7ResponseStatus.UnsupportedOperation(args.Server.ServerMode == MM7ServerMode.VASP
                    ? "DeliveryReport not implemented for VASP"
                    : "DeliveryReport not implemented for MMSC")
                );
            };

        public Func<ReadReplyReportRequestEventArgs, Task<ReadReplyReportResponse>> OnReadReplyReport { get; set; } =
            args =>
            {
                args.Server.Logger.Warn("OnReadReplyReport event is not implemented");
                throw new MM7Exception(MM7ResponseStatus.UnsupportedOperation(args.Server.ServerMode == MM7ServerMode.VASP
                    ? "ReadReplyReport not implemented for VASP"
                    : "ReadReplyReport not implemented for MMSC")
                );
            };

        /// <summary>
        /// Unlike the other defaults, this handler neither logs nor produces an MM7 status, so
        /// callers receive a plain NotSupportedException.
        /// </summary>
        public Func<AuthenticationEventArgs, Task<string>> OnAuthentication { get; set; } = args =>
        {
            throw new NotSupportedException();
        };

        /// <summary>
        /// An override replaces the delegate call entirely unless it invokes the base method, so an
        /// assigned OnSubmitRequest would then be ignored.
        /// </summary>
        public virtual Task<SubmitResponse> SubmitRequest(SubmitReqEventArgs args) => OnSubmitRequest(args);

        public virtual Task<DeliverResponse> DeliverRequest(DeliverReqEventArgs args) => OnDeliverRequest(args);

        public virtual Task<DeliveryReportResponse> DeliveryReport(DeliveryReportRequestEventArgs args) =>
            OnDeliveryReport(args);
        
        public virtual Task<ReadReplyReportResponse> ReadReplyReport(ReadReplyReportRequestEventArgs args) =>
            OnReadReplyReport(args);

        public virtual Task<string> Authentication(AuthenticationEventArgs args) => OnAuthentication(args);
    }
}
