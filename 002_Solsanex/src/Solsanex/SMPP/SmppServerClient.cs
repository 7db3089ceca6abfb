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
        private byte interfaceVersion;
        private ConnectionMode bindingMode;
        private readonly SmppServer server;
        private readonly RateMeter receiveRate;

        /// <summary>
        /// Creates the session of a client accepted by the server and registers the request handlers.
        /// </summary>
        internal SmppServerClient(SmppServer server)
        {
            this.server = server;
            receiveRate = new RateMeter();

            RegisterHandler(CommandSet.BindTransmitter, PerformBindRequest);
            RegisterHandler(CommandSet.BindReceiver, PerformBindResponse);
            RegisterHandler(CommandSet.BindTransceiver, PerformBind);
            RegisterHandler(CommandSet.Outbind, PerformOutBind);
            RegisterHandler(CommandSet.SubmitSm, PerformSubmitSmRequest);
            RegisterHandler(CommandSet.SubmitMulti, PerformSubmitMulti);
            RegisterHandler(CommandSet.DataSm, PerformDataRequest);
            RegisterHandler(CommandSet.QuerySm, PerformQuerySm);
            RegisterHandler(CommandSet.CancelSm, PerformCancelSm);
            RegisterHandler(CommandSet.ReplaceSm, PerformReplaceSm);
        }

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
                // Only the first certificate in the collection is exposed. With an empty
                // collection the result is null.
                var clientCertificates = GetSession().GetClientCertificates();
                return clientCertificates.Count > 0 ? clientCertificates[0] : null;
            }
        }

        /// <summary>
        /// Gets or sets receive speed limit
        /// </summary>
        public double ReceiveSpeedLimit
        {
            // The limit is converted between double and the meter's LimitRate type in both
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
                // When a proxy is in use, its reported source address is returned instead of the
                // socket peer, which would be the proxy itself.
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
                // With no session, the property reads as false and writes are ignored.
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

        bool GetCommandStatus(out CommandStatus status)
        {
            // A true result means the caller answers the request with the status returned here and
            // does not pass it on to any handler. The rate check is the only input, so every
            // throttled request is refused in the same way whatever its command.
            if (!receiveRate.IsOverRate())
            {
                // This is the only status returned together with true, so callers can copy it
                // straight into the response header.
                status = CommandStatus.ESME_RTHROTTLED;
                return true;
            }

            // When the result is false the status stays ESME_ROK and the caller ignores it.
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
                BindEventHandler o1, o2 = bindHandler, o3;

                // Lock-free subscribe: the combined delegate is only stored if the field still
                // holds the value it was built from. If another thread changed it meanwhile, the
                // loop retries with the newer value, so concurrent subscriptions are never lost.
                do
                {
                    o1 = o2;
                    o3 = (BindEventHandler) Delegate.Combine(o1, value);
                    o2 = Interlocked.CompareExchange(ref bindHandler, o3, o1);
                } while (o2 != o1);
            }
            remove
            {
                BindEventHandler o1, o2 = bindHandler, o3;
                // Same compare-and-swap retry as in add. Removing a handler that is not subscribed
                // leaves the list unchanged and the loop ends on the first pass.
                do
                {
                    o1 = o2;
                    o3 = (BindEventHandler) Delegate.Remove(o1, value);
                    o2 = Interlocked.CompareExchange(ref bindHandler, o3, o1);
                } while (o2 != o1);
            }
        }

        /// <summary>
        /// Occurs when SMSC sends an outbind request
        /// </summary>
        public event OutBindEventHandler evOutBind
        {
            add
            {
                OutBindEventHandler o1, o2 = outBindHandler, o3;

                do
                {
                    o1 = o2;
                    o3 = (OutBindEventHandler) Delegate.Combine(o1, value);
                    o2 = Interlocked.CompareExchange(ref outBindHandler, o3, o1);
                } while (o2 != o1);
            }
            remove
            {
                OutBindEventHandler o1, o2 = outBindHandler, o3;
                do
                {
                    o1 = o2;
                    o3 = (OutBindEventHandler) Delegate.Remove(o1, value);
                    o2 = Interlocked.CompareExchange(ref outBindHandler, o3, o1);
                } while (o2 != o1);
            }
        }

        /// <summary>
        /// Occurs after SubmitSm request has been received
        /// </summary>
        public event SubmitSmEventHandler evSubmitSm
        {
            add
            {
                SubmitSmEventHandler o1, o2 = submitSmHandler, o3;
                do
                {
                    o1 = o2;
                    o3 = (SubmitSmEventHandler) Delegate.Combine(o1, value);
                    o2 = Interlocked.CompareExchange(ref submitSmHandler, o3, o1);
                } while (o2 != o1);
            }
            remove
            {
                SubmitSmEventHandler o1, o2 = submitSmHandler, o3;
                do
                {
                    o1 = o2;
                    o3 = (SubmitSmEventHandler) Delegate.Remove(o1, value);
                    o2 = Interlocked.CompareExchange(ref submitSmHandler, o3, o1);
                } while (o2 != o1);
            }
        }

        /// <summary>
        /// Occurs after SubmitMulti request has been received
        /// </summary>
        public event SubmitMultiEventHandler evSubmitMulti
        {
            add
            {
                SubmitMultiEventHandler o1, o2 = submitMultiHandler, o3;
                do
                {
                    o1 = o2;
                    o3 = (SubmitMultiEventHandler) Delegate.Combine(o1, value);
                    o2 = Interlocked.CompareExchange(ref submitMultiHandler, o3, o1);
                } while (o2 != o1);
            }
            remove
            {
                SubmitMultiEventHandler o1, o2 = submitMultiHandler, o3;
                do
                {
                    o1 = o2;
                    o3 = (SubmitMultiEventHandler) Delegate.Remove(o1, value);
                    o2 = Interlocked.CompareExchange(ref submitMultiHandler, o3, o1);
                } while (o2 != o1);
            }
        }

        /// <summary>
        /// Occurs after QuerySm request has been received
        /// </summary>
        public event QuerySmEventHandler evQuerySm
        {
            add
            {
                QuerySmEventHandler o1, o2 = querySmHandler, o3;
                do
                {
                    o1 = o2;
                    o3 = (QuerySmEventHandler) Delegate.Combine(o1, value);
                    o2 = Interlocked.CompareExchange(ref querySmHandler, o3, o1);
                } while (o2 != o1);
            }
            remove
            {
                QuerySmEventHandler o1, o2 = querySmHandler, o3;
                do
                {
                    o1 = o2;
                    o3 = (QuerySmEventHandler) Delegate.Remove(o1, value);
                    o2 = Interlocked.CompareExchange(ref querySmHandler, o3, o1);
                } while (o2 != o1);
            }
        }

        /// <summary>
        /// Occurs after CancelSm request has been received
        /// </summary>
        public event CancelSmEventHandler evCancelSm
        {
            add
            {
                CancelSmEventHandler o1, o2 = cancelSmHandler, o3;
                do
                {
                    o1 = o2;
                    o3 = (CancelSmEventHandler) Delegate.Combine(o1, value);
                    o2 = Interlocked.CompareExchange(ref cancelSmHandler, o3, o1);
                } while (o2 != o1);
            }
            remove
            {
                CancelSmEventHandler o1, o2 = cancelSmHandler, o3;
                do
                {
                    o1 = o2;
                    o3 = (CancelSmEventHandler) Delegate.Remove(o1, value);
                    o2 = Interlocked.CompareExchange(ref cancelSmHandler, o3, o1);
                } while (o2 != o1);
            }
        }

        /// <summary>
        /// Occurs after ReplaceSm request has been received
        /// </summary>
        public event ReplaceSmEventHandler evReplaceSm
        {
            add
            {
                ReplaceSmEventHandler o1, o2 = replaceSmHandler, o3;
                do
                {
                    o1 = o2;
                    o3 = (ReplaceSmEventHandler) Delegate.Combine(o1, value);
                    o2 = Interlocked.CompareExchange(ref replaceSmHandler, o3, o1);
                } while (o2 != o1);
            }
            remove
            {
                ReplaceSmEventHandler o1, o2 = replaceSmHandler, o3;
                do
                {
                    o1 = o2;
                    o3 = (ReplaceSmEventHandler) Delegate.Remove(o1, value);
                    o2 = Interlocked.CompareExchange(ref replaceSmHandler, o3, o1);
                } while (o2 != o1);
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
            // The returned task completes when the client's DeliverSmResp arrives.
            return SendRequestAsync<DeliverSm, DeliverSmResp>(deliver);
        }

        /// <summary>
        /// Sends DeliverSm request to connected ESME client and returns response from it.
        /// </summary>
        /// <param name="builder">DeliverSm builder.</param>
        /// <returns>DeliverSmResp message array.</returns>
        public Task<DeliverSmResp[]> Deliver(IBuilder<DeliverSm> builder)
        {
            // The builder may produce several PDUs, which are sent through the params overload.
            return Deliver(builder.Create(this));
        }

        /// <summary>
        /// Sends several DeliverSm requests to connected ESME client and returns all responses from it.
        /// Returns array of sent DeliverSmResp.
        /// </summary>
        /// <param name="pduList">Array of DeliverSm to send.</param>
        public async Task<DeliverSmResp[]> Deliver(params DeliverSm[] pduList)
        {
            return (await Deliver((IEnumerable<DeliverSm>) pduList).ConfigureAwait(false)).ToArray();
        }

        /// <summary>
        /// Sends several DeliverSm requests to connected ESME client and returns all responses from it.
        /// Returns array of sent DeliverSmResp.
        /// </summary>
        /// <param name="pduList">Array of DeliverSm to send.</param>
        public async Task<IEnumerable<DeliverSmResp>> Deliver(IEnumerable<DeliverSm> pduList)
        {
            var tasks = new List<Task>();
            // All requests are started before any is awaited, so they are in flight at the same
            // time rather than sent one after another.
            foreach (var deliver in pduList) tasks.Add(Deliver(deliver));
            // If any send fails, this await rethrows and no results are returned.
            await Task.WhenAll(tasks);

            // Reading Result cannot block here because every task has completed. The responses
            // keep the order of the input; for example, three PDUs give three responses in the
            // same order.
            return tasks.Cast<Task<DeliverSmResp>>().Select(deliverSmRespTask => deliverSmRespTask.Result);
        }

        #endregion

        #region Event Methods

        internal void HandleBind(Bind o)
        {
            try
            {
                if (o != null)
                {
                    SystemID = o.SystemId;
                    SystemType = o.SystemType;
                    EsmeAddress = o.EsmeAddress;
                    InterfaceVersion = o.InterfaceVersion;

                    // identify binding method

                    switch (o.Header.Command)
                    {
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

                    // The handler is read once into a local so the check and the call below see
                    // the same subscriber list, even if it changes on another thread.
                    var h = bindHandler;
                    // The server's own validation decides the bind only when no external
                    // subscriber is attached. When one is attached, that subscriber is responsible
                    // for setting the response status.
                    if (!DelegateInspector.HasExternalInvocationTarget(h) && !Server.Validate(o))
                    {
                        o.Response.Header.Status = CommandStatus.ESME_RBINDFAIL;

                        Logger.Warn(Event.IncorrectCommand, o);
                    }
                    else if (h != null)
                    {
                        h(this, o);
                    }

                    // The connection becomes Bound and starts its keep-alive only if the response still
                    // carries ESME_ROK after validation or the handler. A failed bind leaves
                    // Status unchanged.
                    if (o.Response != null && o.Response.Header.Status == CommandStatus.ESME_ROK)
                    {
                        Status = ConnectionStatus.Bound;
                        StartKeepAlive();
                    }
                }
            }
            catch(Exception ex)
            {
                // A failing bind handler is only logged. The response status is whatever was set
                // before the exception.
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
            BindingMode = ConnectionMode.None;
        }

        internal void HandleOutBind(OutBind o)
        {
            if (o != null)
            {
                // SystemID is taken before the try block, so it is recorded even if the outbind
                // handler throws.
                SystemID = o.SystemId;
            }

            try
            {
                // Status is set to Outbound before the handler runs, so subscribers already see
                // the new state.
                Status = ConnectionStatus.Outbound;

                var h = outBindHandler;
                h?.Invoke(this, o);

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
            // The flag passed to the base handler comes from the server's DataSm subscription, not
            // from the caller.
            base.HandleDataSm(data, Server.SubscribeDataSm(data));
        }

        internal void HandleSubmitSm(SubmitSm o)
        {
            try
            {
                var h = submitSmHandler;
                // As with bind, the server subscription is asked only when no external handler is
                // attached. If the server also declines, the submit is refused with
                // ESME_RSUBMITFAIL.
                if (!DelegateInspector.HasExternalInvocationTarget(h) && !Server.SubscribeSubmitSm(o))
                {
                    o.Response.Header.Status = CommandStatus.ESME_RSUBMITFAIL;
                    Logger.Warn(Event.IncorrectCommand, o);
                }
                else if (h != null)
                {
                    h(this, o);
                }
            }
            catch (Exception ex)
            {
                // An exception from a handler or from the server call is reported to the client as
                // ESME_RSYSERR rather than propagated.
                Logger.Error(ex, Event.CallbackFailure);
                o.Response.Header.Status = CommandStatus.ESME_RSYSERR;
            }
        }

        internal void HandleSubmitMulti(SubmitMulti o)
        {
            try
            {
                var h = submitMultiHandler;
                // Same rule as submit_sm: the server decides only when no external handler exists.
                if (!DelegateInspector.HasExternalInvocationTarget(h) && !Server.SubscribeSubmitMulti(o))
                {
                    o.Response.Header.Status = CommandStatus.ESME_RSUBMITFAIL;
                    Logger.Warn(Event.IncorrectCommand, o);
                }
                else if (h != null)
                {
                    h(this, o);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, Event.CallbackFailure);
                o.Response.Header.Status = CommandStatus.ESME_RSYSERR;
            }
        }

        internal void HandleQuerySm(QuerySm o)
        {
            try
            {
                var h = querySmHandler;
                // Same rule as submit_sm, with ESME_RQUERYFAIL as the refusal status.
                if (!DelegateInspector.HasExternalInvocationTarget(h) && !Server.SubscribeQuerySm(o))
                {
                    o.Response.Header.Status = CommandStatus.ESME_RQUERYFAIL;
                    Logger.Warn(Event.IncorrectCommand, o);
                }
                else if (h != null)
                {
                    h(this, o);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, Event.CallbackFailure);
                o.Response.Header.Status = CommandStatus.ESME_RSYSERR;
            }
        }

        internal void HandleCancelSm(CancelSm o)
        {
            try
            {
                var h = cancelSmHandler;
                // Same rule as submit_sm, with ESME_RCANCELFAIL as the refusal status.
                if (!DelegateInspector.HasExternalInvocationTarget(h) && !Server.SubscribeCancelSm(o))
                {
                    o.Response.Header.Status = CommandStatus.ESME_RCANCELFAIL;
                    Logger.Warn(Event.IncorrectCommand, o);
                }
                else if (h != null)
                {
                    h(this, o);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, Event.CallbackFailure);
                o.Response.Header.Status = CommandStatus.ESME_RSYSERR;
            }
        }

        internal void HandleReplaceSm(ReplaceSm o)
        {
            try
            {
                var h = replaceSmHandler;
                // Same rule as submit_sm, with ESME_RREPLACEFAIL as the refusal status.
                if (!DelegateInspector.HasExternalInvocationTarget(h) && !Server.SubscribeReplaceSm(o))
                {
                    o.Response.Header.Status = CommandStatus.ESME_RREPLACEFAIL;
                    Logger.Warn(Event.IncorrectCommand, o);
                }
                else if (h != null)
                {
                    h(this, o);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, Event.CallbackFailure);
                o.Response.Header.Status = CommandStatus.ESME_RSYSERR;
            }
        }

        #endregion

        internal Task AuthenticateAsync(System.Net.Sockets.Socket socket, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Authentication.SslProtocols enabledSslProtocols, System.Net.Security.RemoteCertificateValidationCallback certificateValidationCallback)
        {
            // TLS is negotiated on the session in the server role, with the given certificate and
            // protocols.
            return GetSession().AuthenticateServerAsync(socket, certificate, enabledSslProtocols, certificateValidationCallback);
        }

        private void PerformBindRequest(SmppRequest o, SmppResponse s)
        {
            var bind = o as Bind;
            // The response object is attached to the request before handling, so handlers set the
            // status directly on the response that will be sent.
            bind.Response = s as BindResp;

            HandleBind(bind);
        }

        private void PerformBindResponse(SmppRequest o, SmppResponse s)
        {
            var bind = o as Bind;
            bind.Response = s as BindResp;

            HandleBind(bind);
        }

        private void PerformBind(SmppRequest o, SmppResponse s)
        {
            var bind = o as Bind;
            bind.Response = s as BindResp;

            HandleBind(bind);
        }

        private void PerformOutBind(SmppRequest o, SmppResponse s)
        {
            // The response argument is not used for outbind.
            HandleOutBind(o as OutBind);
        }

        private void PerformReplaceSm(SmppRequest o, SmppResponse s)
        {
            var r = o as ReplaceSm;
            r.Response = s as ReplaceSmResp;

            var status = CommandStatus.ESME_ROK;
            // The throttle check runs before the handler, so a throttled request never reaches
            // subscribers or the server.
            var throttled = GetCommandStatus(out status);

            if (throttled)
                r.Response.Header.Status = status;
            else
                HandleReplaceSm(r);
        }

        private void PerformCancelSm(SmppRequest o, SmppResponse s)
        {
            var c = o as CancelSm;
            c.Response = s as CancelSmResp;

            var status = CommandStatus.ESME_ROK;
            var throttled = GetCommandStatus(out status);

            if (throttled)
                c.Response.Header.Status = status;
            else
                HandleCancelSm(c);
        }

        private void PerformQuerySm(SmppRequest o, SmppResponse s)
        {
            var q = o as QuerySm;
            q.Response = s as QuerySmResp;

            var status = CommandStatus.ESME_ROK;
            var throttled = GetCommandStatus(out status);

            if (throttled)
                q.Response.Header.Status = status;
            else
                HandleQuerySm(q);
        }

        private void PerformDataRequest(SmppRequest o, SmppResponse s)
        {
            var data = o as DataSm;
            data.Response = s as DataSmResp;

            // data_sm is throttled in the same way as the other message requests.
            if (GetCommandStatus(out var status))
                data.Response.Header.Status = status;
            else
                HandleDataSm(data);
        }

        private void PerformSubmitSmRequest(SmppRequest o, SmppResponse s)
        {
            var submit = o as SubmitSm;
            // A direct cast is used here, so a response of the wrong type throws rather than
            // yielding null.
            submit.Response = (SubmitSmResp) s;

            var status = CommandStatus.ESME_ROK;
            var throttled = GetCommandStatus(out status);

            if (throttled)
            {
                submit.Response.Header.Status = status;
            }
            else
            {
                HandleSubmitSm(submit);
            }
        }

        private void PerformSubmitMulti(SmppRequest o, SmppResponse s)
        {
            var submit = o as SubmitMulti;
            submit.Response = s as SubmitMultiResp;
            var status = CommandStatus.ESME_ROK;
            // Throttled submit_multi requests get ESME_RTHROTTLED without any handler being
            // called.
            if (GetCommandStatus(out status))
                submit.Response.Header.Status = status;
            else
                HandleSubmitMulti(submit);
        }
    }
}
