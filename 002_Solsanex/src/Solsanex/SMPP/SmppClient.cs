using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using App.Timeouts;
using Solsanex.SMPP.Builders;
using Solsanex.SMPP.Checks;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Logging;
using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP
{
    /// <summary>
    /// SMPP client (ESME side): connects to an SMSC, binds, submits messages and receives deliver_sm.
    /// </summary>
    public class SmppClient : SmppClientBase
    {
        private EndPoint lastEndPoint;
        private Bind lastBind;
        private ConnectionMode lastMode;
        private volatile bool disconnectRequested;

        public SmppClient()
        {
            ConnectionRecoveryDelay = TimeSpan.FromSeconds(2);

            RegisterHandler(CommandSet.DeliverSm, HandleDeliverSmRequest);
            RegisterHandler(CommandSet.DataSm, HandleDataSmRequest);
            LicenseChecker.LogLicenseStatus(Logger, this);
        }

        /// <summary>
        /// Raised for each deliver_sm; the response is sent after the handlers ran, with the status they left in it.
        /// </summary>
        public event DeliverSmEventHandler evDeliverSm;

        /// <summary>
        /// Raised when the connection was recovered and bound again.
        /// </summary>
        public event BindRespEventHandler evRecoverySucceeded;

        /// <summary>
        /// Reconnect and bind again when the connection is lost (not after Disconnect()).
        /// </summary>
        public bool ConnectionRecovery { get; set; }

        /// <summary>
        /// Pause between two recovery attempts.
        /// </summary>
        public TimeSpan ConnectionRecoveryDelay { get; set; }

        /// <summary>
        /// TLS protocols of the connection; with None (the default) the connection is plain TCP.
        /// </summary>
        public SslProtocols SslProtocols
        {
            get => GetSession().GetSslProtocols();
            set => GetSession().SetSslProtocols(value);
        }

        /// <summary>
        /// Certificates offered to the server when it asks for one in the TLS handshake.
        /// </summary>
        public X509CertificateCollection ClientCertificates
        {
            get => GetSession().GetClientCertificates();
            set => GetSession().SetClientCertificates(value);
        }

        /// <summary>
        /// Raised to validate the server certificate of a TLS connection; the Accepted flag the handlers leave
        /// decides. With no handler only a certificate without policy errors is accepted.
        /// </summary>
        public event EventHandler<CertificateValidationEventArgs> CertificateValidation
        {
            add => GetSession().AddCertificateValidation(value);
            remove => GetSession().RemoveCertificateValidation(value);
        }

        /// <summary>
        /// Connects to the options' RemoteEndPoint with their TLS settings, client certificates, local end point,
        /// buffer sizes and connection timeout.
        /// </summary>
        public Task<bool> ConnectAsync(SmppClientConnectionOptions options)
        {
            SslProtocols = options.Ssl?.EnabledSslProtocols ?? SslProtocols.None;
            ClientCertificates = options.ClientCertificates;
            LocalEndPoint = (IPEndPoint)options.LocalEndPoint;
            if (options.ReceiveBufferSize.HasValue)
                ReceiveBufferSize = options.ReceiveBufferSize.Value;
            if (options.SendBufferSize.HasValue)
                SendBufferSize = options.SendBufferSize.Value;
            ConnectionTimeout = options.ConnectionTimeout;
            return ConnectAsync(options.RemoteEndPoint);
        }

        /// <summary>
        /// Connects to the SMSC; true when connected.
        /// </summary>
        public Task<bool> ConnectAsync(EndPoint endPoint)
        {
            lastEndPoint = endPoint;
            disconnectRequested = false;
            return ProbeEndPoint(endPoint);
        }

        /// <summary>
        /// Binds as transmitter, receiver or transceiver.
        /// </summary>
        public async Task<BindResp> BindAsync(string systemId, string password, ConnectionMode mode = ConnectionMode.Transceiver, string systemType = "")
        {
            var bind = new Bind(mode)
            {
                SystemId = systemId,
                Password = password,
                SystemType = systemType,
                EsmeAddress = EsmeAddress
            };

            var resp = await ExecuteAsync<Bind, BindResp>(bind).ConfigureAwait(false);

            if (resp.Header.Status == CommandStatus.ESME_ROK)
            {
                lastBind = bind;
                lastMode = mode;
                SystemID = resp.SystemId;
                Status = ConnectionStatus.Bound;
                StartKeepAlive();
            }

            return resp;
        }

        public Task<SubmitSmResp> SubmitAsync(SubmitSm submit)
        {
            return ExecuteAsync<SubmitSm, SubmitSmResp>(submit);
        }

        public Task<SubmitSmResp[]> SubmitAsync(IEnumerable<SubmitSm> submits)
        {
            return Task.WhenAll(submits.Select(SubmitAsync));
        }

        /// <summary>
        /// Submits every segment the builder creates.
        /// </summary>
        public Task<SubmitSmResp[]> SubmitAsync(IBuilder<SubmitSm> builder)
        {
            return SubmitAsync(builder.Create(this));
        }

        public Task<SubmitMultiResp> SubmitAsync(SubmitMulti submit)
        {
            return ExecuteAsync<SubmitMulti, SubmitMultiResp>(submit);
        }

        public Task<SubmitMultiResp[]> SubmitAsync(IBuilder<SubmitMulti> builder)
        {
            return Task.WhenAll(builder.Create(this).Select(SubmitAsync));
        }

        public Task<QuerySmResp> QueryAsync(QuerySm query)
        {
            return ExecuteAsync<QuerySm, QuerySmResp>(query);
        }

        public Task<CancelSmResp> CancelAsync(CancelSm cancel)
        {
            return ExecuteAsync<CancelSm, CancelSmResp>(cancel);
        }

        public Task<ReplaceSmResp> ReplaceAsync(ReplaceSm replace)
        {
            return ExecuteAsync<ReplaceSm, ReplaceSmResp>(replace);
        }

        public override Task Disconnect()
        {
            disconnectRequested = true;
            return base.Disconnect();
        }

        internal override async Task RaiseDisconnectedAsync()
        {
            await base.RaiseDisconnectedAsync().ConfigureAwait(false);

            if (ConnectionRecovery && !disconnectRequested && lastEndPoint != null)
            {
                RecoverAsync().ObserveFaults();
            }
        }

        private async Task RecoverAsync()
        {
            while (ConnectionRecovery && !disconnectRequested)
            {
                await Task.Delay(ConnectionRecoveryDelay).ConfigureAwait(false);

                if (disconnectRequested || !await ProbeEndPoint(lastEndPoint).ConfigureAwait(false))
                    continue;

                if (lastBind == null) return;

                var resp = await BindAsync(lastBind.SystemId, lastBind.Password, lastMode, lastBind.SystemType).ConfigureAwait(false);
                if (resp.Header.Status == CommandStatus.ESME_ROK)
                {
                    try
                    {
                        evRecoverySucceeded?.Invoke(this, resp);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, Event.CallbackFailure);
                    }
                    return;
                }

                await base.Disconnect().ConfigureAwait(false);
                return;
            }
        }

        private void HandleDeliverSmRequest(SmppRequest request, SmppResponse response)
        {
            var deliver = (DeliverSm)request;
            deliver.Response = (DeliverSmResp)response;

            evDeliverSm?.Invoke(this, deliver);
        }

        private void HandleDataSmRequest(SmppRequest request, SmppResponse response)
        {
            var data = (DataSm)request;
            data.Response = (DataSmResp)response;

            HandleDataSm(data);
        }
    }
}
