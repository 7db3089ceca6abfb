using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading.Tasks;
using App.Timeouts;
using Solsanex.SMPP.Checks;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Logging;
using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP
{
    /// <summary>
    /// Raised by the server for one of its clients.
    /// </summary>
    public delegate void ClientEventHandler(object sender, SmppServerClient client);

    /// <summary>
    /// SMPP server (SMSC side): listens on an end point and accepts each connection into an
    /// <see cref="SmppServerClient"/>. A request that the client's own event does not take is raised on
    /// the server's evClient* events, with the client as sender.
    /// </summary>
    public class SmppServer : IDisposable
    {
        private readonly EndPoint endPoint;
        private readonly List<SmppServerClient> clients = new List<SmppServerClient>();
        private Socket listener;
        private Task acceptTask;

        /// <summary>
        /// Creates a server that listens on the end point given once started.
        /// </summary>
        public SmppServer(EndPoint endPoint)
            : this(endPoint, new SmppServerConnectionOptions())
        {
        }

        /// <summary>
        /// Creates a server whose connections use the options' TLS settings: with a ServerCertificate each
        /// accepted connection is authenticated as TLS server.
        /// </summary>
        public SmppServer(EndPoint endPoint, SmppServerConnectionOptions options)
        {
            this.endPoint = endPoint;
            Options = options;
            Logger = LogManager.GetLogger(GetType().Name);
            LicenseChecker.LogLicenseStatus(Logger, this);
        }

        public SmppServerConnectionOptions Options { get; }

        public ILog Logger { get; set; }

        /// <summary>
        /// The end point listened on; with port 0 it holds the port given by the system once started.
        /// </summary>
        public EndPoint EndPoint => listener != null ? listener.LocalEndPoint : endPoint;

        /// <summary>
        /// The clients connected now.
        /// </summary>
        public SmppServerClient[] ConnectedClients
        {
            get { lock (clients) return clients.ToArray(); }
        }

        public event ClientEventHandler evClientConnected;
        public event ClientEventHandler evClientDisconnected;
        public event BindEventHandler evClientBind;
        public event UnBindEventHandler evClientUnBind;
        public event SubmitSmEventHandler evClientSubmitSm;
        public event SubmitMultiEventHandler evClientSubmitMulti;
        public event DataSmEventHandler evClientDataSm;
        public event QuerySmEventHandler evClientQuerySm;
        public event CancelSmEventHandler evClientCancelSm;
        public event ReplaceSmEventHandler evClientReplaceSm;

        /// <summary>
        /// Starts listening and accepting connections.
        /// </summary>
        public void Start()
        {
            if (listener != null) return;

            var socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            socket.Bind(endPoint);
            socket.Listen(100);
            listener = socket;
            acceptTask = AcceptLoopAsync(socket);
        }

        /// <summary>
        /// Stops listening and disconnects every client.
        /// </summary>
        public async Task Stop()
        {
            var socket = listener;
            if (socket == null) return;

            listener = null;
            socket.Close();
            await acceptTask.ConfigureAwait(false);

            await Task.WhenAll(ConnectedClients.Select(c => c.Disconnect())).ConfigureAwait(false);
        }

        public void Dispose()
        {
            Stop().Wait();
        }

        private async Task AcceptLoopAsync(Socket socket)
        {
            while (listener == socket)
            {
                Socket accepted;
                try
                {
                    accepted = await Task.Factory.FromAsync(socket.BeginAccept, socket.EndAccept, null).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is ObjectDisposedException || ex is SocketException)
                {
                    return;
                }

                var client = new SmppServerClient(this);
                lock (clients) clients.Add(client);
                client.evDisconnected += OnClientDisconnected;

                RaiseClient(evClientConnected, client);

                StartSessionAsync(client, accepted).ObserveFaults();
            }
        }

        private async Task StartSessionAsync(SmppServerClient client, Socket accepted)
        {
            // Taken first: a failed handshake closes the socket.
            var remote = accepted.RemoteEndPoint;
            try
            {
                var ssl = Options.Ssl ?? new SslConnectionOptions();
                var validate = ssl.ValidateCertificate;

                // The session always asks for a client certificate; without a callback of the user's
                // a connection without one is refused only when a client certificate is required.
                if (validate == null && !Options.ClientCertificateRequired)
                    validate = (sender, certificate, chain, errors) => certificate == null || errors == SslPolicyErrors.None;

                await client.AuthenticateAsync(accepted, Options.ServerCertificate, ssl.EnabledSslProtocols, validate).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Connection from {0} failed.", remote);
                await client.Disconnect().ConfigureAwait(false);
            }
        }

        private void OnClientDisconnected(object sender)
        {
            var client = (SmppServerClient)sender;
            lock (clients) clients.Remove(client);

            RaiseClient(evClientDisconnected, client);
        }

        private void RaiseClient(ClientEventHandler handler, SmppServerClient client)
        {
            try
            {
                handler?.Invoke(this, client);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, Event.CallbackFailure);
            }
        }

        /// <summary>
        /// Decides a bind that the client's evBind does not take: evClientBind may refuse it by setting
        /// the response status; with no subscriber every bind is accepted.
        /// </summary>
        internal bool Validate(Bind bind)
        {
            evClientBind?.Invoke(bind.Client, bind);
            return bind.Response.Header.Status == CommandStatus.ESME_ROK;
        }

        /// <summary>
        /// Raises evClientUnBind; an unbind is always accepted.
        /// </summary>
        internal bool SubscribeUnBind(UnBind data)
        {
            evClientUnBind?.Invoke(data.Client, data);
            return true;
        }

        internal bool SubscribeDataSm(DataSm data)
        {
            var handler = evClientDataSm;
            if (handler == null) return false;
            handler(data.Client, data);
            return true;
        }

        internal bool SubscribeSubmitSm(SubmitSm data)
        {
            var handler = evClientSubmitSm;
            if (handler == null) return false;
            handler(data.Client, data);
            return true;
        }

        internal bool SubscribeSubmitMulti(SubmitMulti data)
        {
            var handler = evClientSubmitMulti;
            if (handler == null) return false;
            handler(data.Client, data);
            return true;
        }

        internal bool SubscribeQuerySm(QuerySm data)
        {
            var handler = evClientQuerySm;
            if (handler == null) return false;
            handler(data.Client, data);
            return true;
        }

        internal bool SubscribeCancelSm(CancelSm data)
        {
            var handler = evClientCancelSm;
            if (handler == null) return false;
            handler(data.Client, data);
            return true;
        }

        internal bool SubscribeReplaceSm(ReplaceSm data)
        {
            var handler = evClientReplaceSm;
            if (handler == null) return false;
            handler(data.Client, data);
            return true;
        }
    }
}
