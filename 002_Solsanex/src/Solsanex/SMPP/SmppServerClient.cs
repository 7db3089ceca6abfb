/*
 * Serves one SMPP connection that an SmppServer has accepted: it answers the peer's requests and
 * can also send DeliverSm requests to it. The constructor maps each command id to a Perform*
 * method. Each of these links the incoming request to its response object, may refuse the request
 * through a receive-rate check, and then calls a Handle* method. The Handle* method sets the
 * response status either from an attached event handler or from the server's Validate or
 * Subscribe* callbacks. Bind, unbind and outbind also change the connection's Status and
 * BindingMode and start the keep-alive. Event handler fields are swapped without locks using
 * compare-and-swap loops, so handlers can be added or removed from any thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using App.Inspection;
using Solsanex.SMPP.Builders;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Logging;
using Solsanex.SMPP.PDU;
using Measurement;

namespace Solsanex.SMPP
{
    /// <summary>
    /// SMPP ESME connection class for processing requests from and sending requests to the connected ESME
    /// </summary>
    public class SmppServerClient : SmppClientBase
    {
        /// <summary>
        /// Copied from the bind request in HandleBind and exposed through the InterfaceVersion
        /// property.
        /// </summary>
        private byte interfaceVersion;
        /// <summary>
        /// Set by HandleBind from the bind command id and reset to None by HandleUnBind.
        /// HandleOutBind does not touch it.
        /// </summary>
        private ConnectionMode bindingMode;
        /// <summary>
        /// The accepting server. When no external event handler is attached, its Validate and
        /// Subscribe* methods decide whether a request is accepted.
        /// </summary>
        private readonly SmppServer server;
        /// <summary>
        /// Consulted by GetCommandStatus before each submit, data, query, cancel and replace
        /// request. Its limit is read and written through ReceiveSpeedLimit.
        /// </summary>
        private readonly RateMeter receiveRate;

        /// <summary>
        /// Creates the session of a client accepted by the server and registers the request handlers.
        /// </summary>
        internal SmppServerClient(SmppServer server)
        {
            this.server = server;
            receiveRate = new RateMeter();

            // Three bind ids share HandleBind, and outbind skips the rate check. The other six
            // commands pass through GetCommandStatus before their Handle* method runs.
            RegisterHandler(CommandSet.BindTransmitter, PerformBindTransmitter);
            RegisterHandler(CommandSet.BindReceiver, PerformBindReceiver);
            RegisterHandler(CommandSet.BindTransceiver, PerformBindTransceiver);
            RegisterHandler(CommandSet.Outbind, PerformOutBind);
            RegisterHandler(CommandSet.SubmitSm, PerformSubmitSmRequest);
            RegisterHandler(CommandSet.SubmitMulti, PerformSubmitMulti);
            RegisterHandler(CommandSet.DataSm, PerformDataRequest);
            RegisterHandler(CommandSet.QuerySm, PerformQuerySm);
            RegisterHandler(CommandSet.CancelSm, PerformCancelSm);
            RegisterHandler(CommandSet.ReplaceSm, PerformReplaceSm);
        }

        /// <summary>
        /// These multicast delegates back the public events. Each Handle* method copies one into a
        /// local before testing and calling it, so a concurrent unsubscribe cannot turn it null
        /// between the test and the call.
        /// </summary>
        private BindEventHandler bindHandler;
        private OutBindEventHandler outBindHandler;
        private SubmitSmEventHandler submitSmHandler;
        private SubmitMultiEventHandler submitMultiHandler;
        private QuerySmEventHandler querySmHandler;
        private CancelSmEventHandler cancelSmHandler;
        private ReplaceSmEventHandler replaceSmHandler;

        #region Public Properties

        /// <summary>
        /// Gets or sets supported SMPP interface version
        /// </summary>
        public byte InterfaceVersion
        {
            get => interfaceVersion;
            set
            {
                interfaceVersion = value;
            }
        }

        /// <summary>
        /// Binding mode of this connection
        /// </summary>
        public ConnectionMode BindingMode
        {
            get => bindingMode;
            set
            {
                bindingMode = value;
            }
        }

        /// <summary>
        /// Gets the client certificate
        /// </summary>
        public System.Security.Cryptography.X509Certificates.X509Certificate ClientCertificate
        {
            get
            {
                // Returns the first certificate the session reports, or null when that list is
                // empty.
                var clientCertificates = GetSession().GetClientCertificates();
                return clientCertificates.Count > 0 ? clientCertificates[0] : null;
            }
        }

        /// <summary>
        /// Gets or sets receive speed limit
        /// </summary>
        public double ReceiveSpeedLimit
        {
            // Converts between double and the meter's LimitRate with explicit casts in both
            // directions.
            get => (double) receiveRate.Limit;
            set
            {
                receiveRate.Limit = (LimitRate) value;
            }
        }

        /// <summary>
        /// Gets the remote SMPP endpoint
        /// </summary>
        public new EndPoint RemoteEndPoint
        {
            get
            {
                // When the session has a proxy endpoint, its Source is returned instead of the
                // session's own remote endpoint. With no session the result is null. The new
                // modifier hides the base member, so code holding a SmppClientBase reference reads
                // the base value instead.
                if (Proxy != null)
                    return Proxy.Source;
                else
                    return GetSession() != null ? GetSession().GetRemoteEndPoint() : null;
            }
        }

        /// <summary>
        /// Gets remote endpoint of the proxy server
        /// </summary>
        public ProxyEndpoint Proxy
        {
            get
            {
                var session = GetSession();
                return session != null ? session.GetProxy() : null;
            }
        }

        /// <summary>
        /// Determines whether or not to use proxy protocol
        /// </summary>
        public bool ProxyProtocolEnabled
        {
            get
            {
                // Reads as false, and writes are dropped, while there is no session. A value set
                // before a session exists is therefore lost.
                if (GetSession() == null) return false;

                return GetSession().GetProxyEnabled();
            }
            set
            {
                if (GetSession() != null) GetSession().SetProxyEnabled(value);
            }
        }

        /// <summary>
        /// Gets the server which this client have been accepted from
        /// </summary>
        public SmppServer Server => server;

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns true with a refusal status for the caller to write into the response. Returns
        /// false with ESME_ROK when the caller should go on to the Handle* method. The decision
        /// depends only on receiveRate, and the refusal status is always ESME_RTHROTTLED.
        /// </summary>
        bool GetCommandStatus(out CommandStatus status)
        {
            if (!receiveRate.IsOverRate())
            {
                status = CommandStatus.ESME_RTHROTTLED;
                return true;
            }

            status = CommandStatus.ESME_ROK;
            return false;
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when ESME sends a bind request to this connection
        /// </summary>
        public event BindEventHandler evBind
        {
            add
            {
                // Lock-free subscribe: combine the new handler with a snapshot of the field, then
                // store the result only if the field still holds that snapshot. CompareExchange
                // returns the field's current value. If another thread changed it in the meantime,
                // the loop retries against that newer value. Example: threads A and B both read
                // null. A's exchange succeeds. B's exchange fails and returns A's delegate, so B's
                // retry stores A followed by B.
                BindEventHandler previous, current = bindHandler, updated;

                do
                {
                    previous = current;
                    updated = (BindEventHandler) Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref bindHandler, updated, previous);
                } while (current != previous);
            }
            remove
            {
                // The same retry loop handles removal. Delegate.Remove yields null when the last
                // handler goes, and removing a handler that was never added leaves the list
                // unchanged.
                BindEventHandler previous, current = bindHandler, updated;
                do
                {
                    previous = current;
                    updated = (BindEventHandler) Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref bindHandler, updated, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Occurs when SMSC sends an outbind request
        /// </summary>
        public event OutBindEventHandler evOutBind
        {
            add
            {
                // Same compare-and-swap retry as evBind, applied to outBindHandler.
                OutBindEventHandler previous, current = outBindHandler, updated;

                do
                {
                    previous = current;
                    updated = (OutBindEventHandler) Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref outBindHandler, updated, previous);
                } while (current != previous);
            }
            remove
            {
                OutBindEventHandler previous, current = outBindHandler, updated;
                do
                {
                    previous = current;
                    updated = (OutBindEventHandler) Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref outBindHandler, updated, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Occurs after SubmitSm request has been received
        /// </summary>
        public event SubmitSmEventHandler evSubmitSm
        {
            add
            {
                // Same compare-and-swap retry as evBind, applied to submitSmHandler.
                SubmitSmEventHandler previous, current = submitSmHandler, updated;
                do
                {
                    previous = current;
                    updated = (SubmitSmEventHandler) Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref submitSmHandler, updated, previous);
                } while (current != previous);
            }
            remove
            {
                SubmitSmEventHandler previous, current = submitSmHandler, updated;
                do
                {
                    previous = current;
                    updated = (SubmitSmEventHandler) Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref submitSmHandler, updated, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Occurs after SubmitMulti request has been received
        /// </summary>
        public event SubmitMultiEventHandler evSubmitMulti
        {
            add
            {
                // Same compare-and-swap retry as evBind, applied to submitMultiHandler.
                SubmitMultiEventHandler previous, current = submitMultiHandler, updated;
                do
                {
                    previous = current;
                    updated = (SubmitMultiEventHandler) Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref submitMultiHandler, updated, previous);
                } while (current != previous);
            }
            remove
            {
                SubmitMultiEventHandler previous, current = submitMultiHandler, updated;
                do
                {
                    previous = current;
                    updated = (SubmitMultiEventHandler) Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref submitMultiHandler, updated, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Occurs after QuerySm request has been received
        /// </summary>
        public event QuerySmEventHandler evQuerySm
        {
            add
            {
                // Same compare-and-swap retry as evBind, applied to querySmHandler.
                QuerySmEventHandler previous, current = querySmHandler, updated;
                do
                {
                    previous = current;
                    updated = (QuerySmEventHandler) Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref querySmHandler, updated, previous);
                } while (current != previous);
            }
            remove
            {
                QuerySmEventHandler previous, current = querySmHandler, updated;
                do
                {
                    previous = current;
                    updated = (QuerySmEventHandler) Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref querySmHandler, updated, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Occurs after CancelSm request has been received
        /// </summary>
        public event CancelSmEventHandler evCancelSm
        {
            add
            {
                // Same compare-and-swap retry as evBind, applied to cancelSmHandler.
                CancelSmEventHandler previous, current = cancelSmHandler, updated;
                do
                {
                    previous = current;
                    updated = (CancelSmEventHandler) Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref cancelSmHandler, updated, previous);
                } while (current != previous);
            }
            remove
            {
                CancelSmEventHandler previous, current = cancelSmHandler, updated;
                do
                {
                    previous = current;
                    updated = (CancelSmEventHandler) Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref cancelSmHandler, updated, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Occurs after ReplaceSm request has been received
        /// </summary>
        public event ReplaceSmEventHandler evReplaceSm
        {
            add
            {
                // Same compare-and-swap retry as evBind, applied to replaceSmHandler.
                ReplaceSmEventHandler previous, current = replaceSmHandler, updated;
                do
                {
                    previous = current;
                    updated = (ReplaceSmEventHandler) Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref replaceSmHandler, updated, previous);
                } while (current != previous);
            }
            remove
            {
                ReplaceSmEventHandler previous, current = replaceSmHandler, updated;
                do
                {
                    previous = current;
                    updated = (ReplaceSmEventHandler) Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref replaceSmHandler, updated, previous);
                } while (current != previous);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sends DeliverSm request to connected ESME client and returns response from it.
        /// </summary>
        /// <param name="deliver">DeliverSm message.</param>
        /// <returns>DeliverSmResp message.</returns>
        public Task<DeliverSmResp> Deliver(DeliverSm deliver)
        {
            return SendRequestAsync<DeliverSm, DeliverSmResp>(deliver);
        }

        /// <summary>
        /// Sends DeliverSm request to connected ESME client and returns response from it.
        /// </summary>
        /// <param name="builder">DeliverSm builder.</param>
        /// <returns>DeliverSmResp message array.</returns>
        public Task<DeliverSmResp[]> Deliver(IBuilder<DeliverSm> builder)
        {
            // The builder gets this client as its argument. What it builds goes to whichever
            // Deliver overload matches the built type.
            return Deliver(builder.Create(this));
        }

        /// <summary>
        /// Sends several DeliverSm requests to connected ESME client and returns all responses from it.
        /// Returns array of sent DeliverSmResp.
        /// </summary>
        /// <param name="pduList">Array of DeliverSm to send.</param>
        public async Task<DeliverSmResp[]> Deliver(params DeliverSm[] pduList)
        {
            // Casting the array to IEnumerable sends the call to the concurrent overload below,
            // rather than back into this params overload.
            return (await Deliver((IEnumerable<DeliverSm>) pduList).ConfigureAwait(false)).ToArray();
        }

        /// <summary>
        /// Sends several DeliverSm requests to connected ESME client and returns all responses from it.
        /// Returns array of sent DeliverSmResp.
        /// </summary>
        /// <param name="pduList">Array of DeliverSm to send.</param>
        public async Task<IEnumerable<DeliverSmResp>> Deliver(IEnumerable<DeliverSm> pduList)
        {
            // Every request is started before any is awaited, so all of them are outstanding at
            // once. If any of them fails, WhenAll rethrows and no responses are returned.
            var tasks = new List<Task>();
            foreach (var deliver in pduList) tasks.Add(Deliver(deliver));
            await Task.WhenAll(tasks);

            // All tasks have finished at this point, so Result does not block. Responses come back
            // in the order of pduList, and an empty input gives an empty sequence.
            return tasks.Cast<Task<DeliverSmResp>>().Select(deliverSmRespTask => deliverSmRespTask.Result);
        }

        #endregion

        #region Event Methods

        internal void HandleBind(Bind bind)
        {
            try
            {
                if (bind != null)
                {
                    // Identity fields are copied before validation, so a bind that is later
                    // refused still leaves them set on this connection.
                    SystemID = bind.SystemId;
                    SystemType = bind.SystemType;
                    EsmeAddress = bind.EsmeAddress;
                    InterfaceVersion = bind.InterfaceVersion;

                    // identify binding method

                    switch (bind.Header.Command)
                    {
                        // Only the three bind command ids map to a mode. Any other command routed
                        // here produces None.
                        case CommandSet.BindReceiver:
                            BindingMode = ConnectionMode.Receiver;
                            break;

                        case CommandSet.BindTransmitter:
                            BindingMode = ConnectionMode.Transmitter;
                            break;

                        case CommandSet.BindTransceiver:
                            BindingMode = ConnectionMode.Transceiver;
                            break;

                        default:
                            BindingMode = ConnectionMode.None;
                            break;
                    }

                    // With no external handler, Server.Validate decides, and a refusal answers
                    // ESME_RBINDFAIL without running any handler. If Validate accepts, a non-null
                    // handler still runs. When an external handler is attached, Validate is
                    // skipped and the handler alone sets the response.
                    var handler = bindHandler;
                    if (!DelegateInspector.HasExternalInvocationTarget(handler) && !Server.Validate(bind))
                    {
                        bind.Response.Header.Status = CommandStatus.ESME_RBINDFAIL;

                        Logger.Warn(Event.IncorrectCommand, bind);
                    }
                    else if (handler != null)
                    {
                        handler(this, bind);
                    }

                    // The connection becomes Bound and starts its keep-alive only if the response still
                    // carries ESME_ROK after validation or the handler. A failed bind leaves
                    // Status unchanged.
                    if (bind.Response != null && bind.Response.Header.Status == CommandStatus.ESME_ROK)
                    {
                        Status = ConnectionStatus.Bound;
                        StartKeepAlive();
                    }
                }
            }
            catch(Exception ex)
            {
                // The exception is logged and swallowed, and the Bound transition is skipped.
                // Unlike the request handlers below, the bind response status is not overwritten,
                // so any status set before the throw stands.
                Logger.Error(ex, Event.CallbackFailure);
            }
        }

        internal override void HandleUnBind(UnBind data, bool hasSubscription = false)
        {
            // The server's UnBind subscription result is passed to the base handler in place of
            // the caller's flag. The binding mode is cleared only after the base handling has run;
            // an unbind still answered ESME_ROK moves the connection back to Open.
            base.HandleUnBind(data, Server.SubscribeUnBind(data));
            if (data.Response.Header.Status == CommandStatus.ESME_ROK)
                Status = ConnectionStatus.Open;
            // Cleared whatever status the unbind response carries, so a refused unbind still
            // leaves the mode at None.
            BindingMode = ConnectionMode.None;
        }

        internal void HandleOutBind(OutBind outBind)
        {
            if (outBind != null)
            {
                // SystemID is copied before the try, so it is recorded even if the handler throws.
                // A null outbind is still passed to the handler.
                SystemID = outBind.SystemId;
            }

            try
            {
                // Status becomes Outbound before the handler runs and is not reverted if the
                // handler throws.
                Status = ConnectionStatus.Outbound;

                var handler = outBindHandler;
                handler?.Invoke(this, outBind);

                // The keep-alive is only started when the handler did not throw.
                StartKeepAlive();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, Event.CallbackFailure);
            }
        }

        internal override void HandleDataSm(DataSm data, bool hasParentSubscription = false)
        {
            // The server's DataSm subscription result replaces the caller's flag, as in
            // HandleUnBind. A throttled DataSm never reaches this method.
            base.HandleDataSm(data, Server.SubscribeDataSm(data));
        }

        internal void HandleSubmitSm(SubmitSm submitSm)
        {
            try
            {
                var handler = submitSmHandler;
                // With no external handler, the server's SubscribeSubmitSm decides, and a false
                // result answers ESME_RSUBMITFAIL. Otherwise a non-null handler runs and sets the
                // response. If neither path changes the status, the response keeps the status it
                // already carries.
                if (!DelegateInspector.HasExternalInvocationTarget(handler) && !Server.SubscribeSubmitSm(submitSm))
                {
                    submitSm.Response.Header.Status = CommandStatus.ESME_RSUBMITFAIL;
                    Logger.Warn(Event.IncorrectCommand, submitSm);
                }
                else if (handler != null)
                {
                    handler(this, submitSm);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the handler or from the server callback is logged and
                // answered with ESME_RSYSERR. This overwrites any status set before the throw.
                Logger.Error(ex, Event.CallbackFailure);
                submitSm.Response.Header.Status = CommandStatus.ESME_RSYSERR;
            }
        }

        internal void HandleSubmitMulti(SubmitMulti submitMulti)
        {
            try
            {
                var handler = submitMultiHandler;
                // Same two-way decision as HandleSubmitSm, through SubscribeSubmitMulti. A refusal
                // also uses ESME_RSUBMITFAIL.
                if (!DelegateInspector.HasExternalInvocationTarget(handler) && !Server.SubscribeSubmitMulti(submitMulti))
                {
                    submitMulti.Response.Header.Status = CommandStatus.ESME_RSUBMITFAIL;
                    Logger.Warn(Event.IncorrectCommand, submitMulti);
                }
                else if (handler != null)
                {
                    handler(this, submitMulti);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and become ESME_RSYSERR, as for SubmitSm.
                Logger.Error(ex, Event.CallbackFailure);
                submitMulti.Response.Header.Status = CommandStatus.ESME_RSYSERR;
            }
        }

        internal void HandleQuerySm(QuerySm querySm)
        {
            try
            {
                var handler = querySmHandler;
                // Same decision pattern through SubscribeQuerySm. A refusal answers
                // ESME_RQUERYFAIL.
                if (!DelegateInspector.HasExternalInvocationTarget(handler) && !Server.SubscribeQuerySm(querySm))
                {
                    querySm.Response.Header.Status = CommandStatus.ESME_RQUERYFAIL;
                    Logger.Warn(Event.IncorrectCommand, querySm);
                }
                else if (handler != null)
                {
                    handler(this, querySm);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and become ESME_RSYSERR.
                Logger.Error(ex, Event.CallbackFailure);
                querySm.Response.Header.Status = CommandStatus.ESME_RSYSERR;
            }
        }

        internal void HandleCancelSm(CancelSm cancelSm)
        {
            try
            {
                var handler = cancelSmHandler;
                // Same decision pattern through SubscribeCancelSm. A refusal answers
                // ESME_RCANCELFAIL.
                if (!DelegateInspector.HasExternalInvocationTarget(handler) && !Server.SubscribeCancelSm(cancelSm))
                {
                    cancelSm.Response.Header.Status = CommandStatus.ESME_RCANCELFAIL;
                    Logger.Warn(Event.IncorrectCommand, cancelSm);
                }
                else if (handler != null)
                {
                    handler(this, cancelSm);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and become ESME_RSYSERR.
                Logger.Error(ex, Event.CallbackFailure);
                cancelSm.Response.Header.Status = CommandStatus.ESME_RSYSERR;
            }
        }

        internal void HandleReplaceSm(ReplaceSm replaceSm)
        {
            try
            {
                var handler = replaceSmHandler;
                // Same decision pattern through SubscribeReplaceSm. A refusal answers
                // ESME_RREPLACEFAIL.
                if (!DelegateInspector.HasExternalInvocationTarget(handler) && !Server.SubscribeReplaceSm(replaceSm))
                {
                    replaceSm.Response.Header.Status = CommandStatus.ESME_RREPLACEFAIL;
                    Logger.Warn(Event.IncorrectCommand, replaceSm);
                }
                else if (handler != null)
                {
                    handler(this, replaceSm);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and become ESME_RSYSERR.
                Logger.Error(ex, Event.CallbackFailure);
                replaceSm.Response.Header.Status = CommandStatus.ESME_RSYSERR;
            }
        }

        #endregion

        internal Task AuthenticateAsync(System.Net.Sockets.Socket socket, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Authentication.SslProtocols enabledSslProtocols, System.Net.Security.RemoteCertificateValidationCallback certificateValidationCallback)
        {
            // Runs the TLS server-side handshake on the accepted socket through the session, using
            // the given certificate, allowed protocols and peer-certificate callback. The task
            // completes when the session's handshake does.
            return GetSession().AuthenticateServerAsync(socket, certificate, enabledSslProtocols, certificateValidationCallback);
        }

        private void PerformBindTransmitter(SmppRequest request, SmppResponse response)
        {
            // The request and response are linked so that HandleBind and any bind handler can
            // write the bind response status through bind.Response.
            var bind = request as Bind;
            bind.Response = response as BindResp;

            HandleBind(bind);
        }

        private void PerformBindReceiver(SmppRequest request, SmppResponse response)
        {
            // Same linking as PerformBindTransmitter. The bind mode comes from the command id
            // inside HandleBind, not from which of these methods ran.
            var bind = request as Bind;
            bind.Response = response as BindResp;

            HandleBind(bind);
        }

        private void PerformBindTransceiver(SmppRequest request, SmppResponse response)
        {
            var bind = request as Bind;
            bind.Response = response as BindResp;

            HandleBind(bind);
        }

        private void PerformOutBind(SmppRequest request, SmppResponse response)
        {
            // Outbind gets no response linked to it and skips the receive-rate check.
            HandleOutBind(request as OutBind);
        }

        private void PerformReplaceSm(SmppRequest request, SmppResponse response)
        {
            var replaceSm = request as ReplaceSm;
            // The response is linked before the rate check, so a throttled request is answered
            // through the same object.
            replaceSm.Response = response as ReplaceSmResp;

            // A throttled request is answered with the status from GetCommandStatus and never
            // reaches the server or any event handler.
            if (GetCommandStatus(out var status))
                replaceSm.Response.Header.Status = status;
            else
                HandleReplaceSm(replaceSm);
        }

        private void PerformCancelSm(SmppRequest request, SmppResponse response)
        {
            var cancelSm = request as CancelSm;
            cancelSm.Response = response as CancelSmResp;

            // Same throttle-then-handle order as PerformReplaceSm.
            if (GetCommandStatus(out var status))
                cancelSm.Response.Header.Status = status;
            else
                HandleCancelSm(cancelSm);
        }

        private void PerformQuerySm(SmppRequest request, SmppResponse response)
        {
            var querySm = request as QuerySm;
            querySm.Response = response as QuerySmResp;

            // Same throttle-then-handle order as PerformReplaceSm.
            if (GetCommandStatus(out var status))
                querySm.Response.Header.Status = status;
            else
                HandleQuerySm(querySm);
        }

        private void PerformDataRequest(SmppRequest request, SmppResponse response)
        {
            var data = request as DataSm;
            data.Response = response as DataSmResp;

            // A throttled DataSm stops here, so the server's SubscribeDataSm is not consulted for
            // it.
            if (GetCommandStatus(out var status))
                data.Response.Header.Status = status;
            else
                HandleDataSm(data);
        }

        private void PerformSubmitSmRequest(SmppRequest request, SmppResponse response)
        {
            var submit = request as SubmitSm;
            submit.Response = (SubmitSmResp) response;

            // Same throttle-then-handle order, leading to HandleSubmitSm.
            if (GetCommandStatus(out var status))
            {
                submit.Response.Header.Status = status;
            }
            else
            {
                HandleSubmitSm(submit);
            }
        }

        private void PerformSubmitMulti(SmppRequest request, SmppResponse response)
        {
            var submit = request as SubmitMulti;
            submit.Response = response as SubmitMultiResp;
            // Same throttle-then-handle order, leading to HandleSubmitMulti.
            if (GetCommandStatus(out var status))
                submit.Response.Header.Status = status;
            else
                HandleSubmitMulti(submit);
        }
    }
}
