/*
 * Carries SMPP PDUs over one TCP connection, optionally wrapped in TLS, opened either as a client
 * through ConnectAsync or from an accepted socket through AuthenticateServerAsync. Both paths end
 * in OnConnected, which clears the disconnected flag and starts ReadLoop on its own thread; the
 * loop frames each PDU by its 4-byte big-endian length and passes it to dataHandler. Outgoing
 * bytes go through TrySendBytes under writeLock, or through WriteBytesAsync. Reader errors, failed
 * writes and explicit calls all end in Disconnect, which uses the readerStopped and writerStopped
 * events to pick which socket directions still need shutting down, then closes socket and stream
 * and runs closeHandler.
 */
namespace SmppTransport
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Security.Authentication;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using App.Timeouts;
    using Endpoints;
    using Solsanex.SMPP.Checks;
    using Solsanex.SMPP.Common;
    using Solsanex.SMPP.Logging;
    using Localization;
    using Locking;
    using Serialization;
    using SocketErrors;

    internal sealed class SmppConnection : IDisposable
    {
        /// <summary>
        /// Live socket, or null before connect and after CloseSocketAndStream; the buffer-size
        /// accessors read and write it directly when it is set.
        /// </summary>
        private Socket socket;
        /// <summary>
        /// Serializes the synchronous writes in TrySendBytes, so PDUs from different threads are
        /// never interleaved on the stream.
        /// </summary>
        private readonly object writeLock = new object();
        private readonly object writeSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Stored buffer sizes, applied to each new socket by ConfigureSocket; the read buffer is
        /// allocated once from the initial receive size.
        /// </summary>
        private int sendBufferSize = 4096;
        private int receiveBufferSize = 4096;

        /// <summary>
        /// Connect and disconnect each run through this lock, keyed by a string from StringTable.
        /// </summary>
        private KeyedAsyncLock connectionLock;

        /// <summary>
        /// Smallest accepted command_length, 16 being the size of an SMPP header (length, command
        /// id, status and sequence number, 4 bytes each).
        /// </summary>
        internal int minPduLength = 16;

        /// <summary>
        /// 1 means disconnected and 0 connected; it is a long so Interlocked can read and swap it
        /// from the reader thread and callers alike.
        /// </summary>
        private long disconnected = 1L;

        /// <summary>
        /// Reset for each new socket; set once DisconnectCoreAsync has run closeHandler.
        /// </summary>
        private bool closeHandled;

        /// <summary>
        /// Both events start set because no reader or writer is active before a connection;
        /// OnConnected resets them and ShutdownAsync checks them.
        /// </summary>
        private readonly ManualResetEventSlim readerStopped = new ManualResetEventSlim(true);
        private readonly ManualResetEventSlim writerStopped = new ManualResetEventSlim(true);

        internal object logger;

        private bool disposed;
        /// <summary>
        /// True when the caller bound an explicit local endpoint, which then survives disconnects;
        /// otherwise DisconnectCoreAsync clears it so the next connect picks a fresh one.
        /// </summary>
        private bool keepLocalEndPoint;

        /// <summary>
        /// NetworkStream over the socket, or the SslStream wrapping it when TLS is on; all reads
        /// and writes use this field.
        /// </summary>
        private Stream stream;

        private byte[] readBuffer;
        private byte[] sendBuffer;

        /// <summary>
        /// The bytes of readBuffer from bufferOffset up to bufferCount have been received but not
        /// yet consumed by ReadPduLength or ReadPduBytes.
        /// </summary>
        private int bufferCount;
        private int bufferOffset;

        private string loggerName;

        private Task readerTask;

        private EndPoint remoteEndPoint;
        private IPEndPoint localEndPoint;
        private TimeSpan timeout;
        private SslProtocols sslProtocols;
        private X509CertificateCollection clientCertificates;
        private ProxyEndpoint proxy;
        private bool proxyEnabled;

        private EventHandler<CertificateValidationEventArgs> certificateValidation;

        /// <summary>
        /// The handlers start as no-ops, so callers only assign the ones they need; the reader
        /// thread invokes dataHandler and errorHandler.
        /// </summary>
        internal ConnectedEventHandler connectedHandler = new ConnectedEventHandler((sender, success) => { });
        public Func<Task> closeHandler = () => Task.FromResult(0);
        public Action<byte[]> dataHandler = data => { };
        public Action<SmppReaderException> errorHandler = exception => { };
        public ConnectionLostCallback connectionLostCallback = new ConnectionLostCallback(() => { });

        private ILog Log => (ILog)logger;

        /// <summary>
        /// SetLoggerName runs first so Log is usable by everything after it; the buffers take the
        /// default 4096-byte sizes.
        /// </summary>
        public SmppConnection()
        {
            SetLoggerName(GetType().Name);
            SetTimeout(TimeSpan.FromSeconds(20));
            SetClientCertificates(new X509CertificateCollection());

            readBuffer = new byte[receiveBufferSize];
            sendBuffer = new byte[sendBufferSize];

            connectionLock = new KeyedAsyncLock();
        }

        public EndPoint GetRemoteEndPoint() => remoteEndPoint;

        private void SetRemoteEndPoint(EndPoint value)
        {
            remoteEndPoint = value;
        }

        public IPEndPoint GetLocalEndPoint() => localEndPoint;

        public void SetLocalEndPoint(IPEndPoint value)
        {
            localEndPoint = value;
        }

        public TimeSpan GetTimeout() => timeout;

        public void SetTimeout(TimeSpan value)
        {
            timeout = value;
        }

        public bool IsConnected()
        {
            return Interlocked.Read(ref disconnected) == 0L;
        }

        public SslProtocols GetSslProtocols() => sslProtocols;

        public void SetSslProtocols(SslProtocols value)
        {
            sslProtocols = value;
        }

        public X509CertificateCollection GetClientCertificates() => clientCertificates;

        public void SetClientCertificates(X509CertificateCollection value)
        {
            clientCertificates = value;
        }

        public string GetLoggerName()
        {
            return loggerName;
        }

        public void SetLoggerName(string value)
        {
            loggerName = value;
            logger = LogManager.GetLogger(loggerName);
        }

        public ProxyEndpoint GetProxy() => proxy;

        private void SetProxy(ProxyEndpoint value)
        {
            proxy = value;
        }

        public bool GetProxyEnabled() => proxyEnabled;

        public void SetProxyEnabled(bool value)
        {
            proxyEnabled = value;
        }

        /// <summary>
        /// Returns the live socket's value when connected, else the stored value that the next
        /// socket will get.
        /// </summary>
        public int GetReceiveBufferSize()
        {
            if (socket != null)
                return socket.ReceiveBufferSize;

            return receiveBufferSize;
        }

        /// <summary>
        /// Stores the size for future sockets and applies it to the live one; readBuffer keeps its
        /// original length, so FillReadBuffer caps reads at that length.
        /// </summary>
        public void SetReceiveBufferSize(int value)
        {
            receiveBufferSize = value;
            if (socket != null)
                socket.ReceiveBufferSize = value;
        }

        public int GetSendBufferSize()
        {
            if (socket != null)
                return socket.SendBufferSize;

            return sendBufferSize;
        }

        public void SetSendBufferSize(int value)
        {
            sendBufferSize = value;
            if (socket != null)
                socket.SendBufferSize = value;
        }

        /// <summary>
        /// NoDelay turns off Nagle's algorithm so small PDUs are sent at once instead of waiting to
        /// be coalesced.
        /// </summary>
        private void ConfigureSocket(Socket target)
        {
            target.NoDelay = true;
            target.ReceiveBufferSize = receiveBufferSize;
            target.SendBufferSize = sendBufferSize;
        }

        /// <summary>
        /// Returns a completed true task when already connected to an equal endpoint, and throws
        /// when connected to a different known endpoint; otherwise the real work runs in
        /// ConnectCoreAsync under connectionLock.
        /// </summary>
        public Task<bool> ConnectAsync(EndPoint endPoint)
        {
            LicenseChecker.EnsureLicenseValid();

            // Checked before any connect so a disposed instance cannot reopen a socket.
            if (disposed)
                throw new ObjectDisposedException(GetType().FullName);

            if (IsConnected())
            {
                if (endPoint.Equals(GetRemoteEndPoint()))
                    return Task.FromResult(true);

                if (GetRemoteEndPoint() != null)
                {
                    string message = string.Format(StringTable.ejz(10778), endPoint, GetRemoteEndPoint());

                    LogExtension.Error(Log, message);

                    throw new SmppConnectionException(message);
                }
            }

            // Connection failures are not thrown from here; ConnectCoreAsync reports them through
            // connectedHandler and a false result.
            return connectionLock.RunExclusiveAsync<bool>(StringTable.ejz(10910), () => ConnectCoreAsync(endPoint));
        }

        /// <summary>
        /// Builds a fresh socket for each attempt, binds it when a local endpoint is set, connects
        /// within GetTimeout(), adds TLS if configured, then starts the reader through OnConnected.
        /// </summary>
        private async Task<bool> ConnectCoreAsync(EndPoint endPoint)
        {
            try
            {
                SetRemoteEndPoint(endPoint);

                if (Log.IsEnabled(LogLevel.Debug))
                    LogExtension.Debug(Log, string.Format(StringTable.ejz(15802), GetRemoteEndPoint()));

                socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                // Cleared for the new socket so the next disconnect runs closeHandler again.
                closeHandled = false;

                if (GetLocalEndPoint() != null)
                {
                    keepLocalEndPoint = true;

                    if (Log.IsEnabled(LogLevel.Debug))
                        LogExtension.Debug(Log, string.Format(StringTable.ejz(15860), GetLocalEndPoint()));

                    socket.Bind(GetLocalEndPoint());
                }
                else
                    keepLocalEndPoint = false;

                ConfigureSocket(socket);

                IPEndPoint ipEndPoint = endPoint as IPEndPoint;
                if (ipEndPoint != null)
                {
                    // The APM BeginConnect/EndConnect pair is wrapped as a Task so WithTimeout can
                    // bound it; with the 20-second default an unreachable host fails after about
                    // 20 seconds.
                    Task connectTask = Task.Factory.FromAsync(socket.BeginConnect(ipEndPoint.Address, ipEndPoint.Port, null, null), socket.EndConnect);
                    await TimeoutExtensions.WithTimeout(connectTask, GetTimeout()).ConfigureAwait(false);
                }

                DnsEndPoint dnsEndPoint = endPoint as DnsEndPoint;
                if (dnsEndPoint != null)
                {
                    Task connectTask = Task.Factory.FromAsync(socket.BeginConnect(dnsEndPoint.Host, dnsEndPoint.Port, null, null), socket.EndConnect);
                    await TimeoutExtensions.WithTimeout(connectTask, GetTimeout()).ConfigureAwait(false);
                }

                // Records the local endpoint the OS picked (or the bound one), which the logs and
                // the reader thread name use.
                SetLocalEndPoint((IPEndPoint)socket.LocalEndPoint);

                if (GetRemoteEndPoint() == null)
                    SetRemoteEndPoint(socket.RemoteEndPoint);

                // TLS, when enabled, is negotiated here before OnConnected, so the reader never
                // sees unencrypted bytes on a TLS connection.
                await ConnectSocket(socket, GetRemoteEndPoint()).ConfigureAwait(false);

                OnConnected();

                return true;
            }
            catch (SocketException ex)
            {
                HandleFailure(string.Format(StringTable.ejz(15930), (int)ex.SocketErrorCode), ex);
            }
            catch (Exception ex)
            {
                HandleFailure(StringTable.ejz(15966), ex);
            }

            return false;
        }

        /// <summary>
        /// Reads one whole PDU: length prefix first, then the rest from readBuffer, refilling it
        /// from the stream as needed; e.g. with 100 buffered bytes and a 300-byte PDU, 96 bytes are
        /// copied, then the buffer is refilled for the last 200.
        /// </summary>
        internal byte[] ReadPduBytes()
        {
            int length = ReadPduLength();

            // Lengths above 1 MiB or below minPduLength raise SmppReaderException with
            // ESME_RINVCMDLEN, which ReadLoop passes to errorHandler before the connection closes.
            if (length > 1048576)
                throw new SmppReaderException(string.Format(StringTable.ejz(10928), length), 0u, CommandStatus.ESME_RINVCMDLEN, null);

            if (length < minPduLength)
                throw new SmppReaderException(string.Format(StringTable.ejz(11006), length, minPduLength), 0u, CommandStatus.ESME_RINVCMDLEN, null);

            // The 4 length bytes were already consumed, so they are written back big-endian and
            // the returned array is the full PDU, header included.
            byte[] pdu = new byte[length];
            pdu[3] = (byte)length;
            pdu[2] = (byte)(length >> 8);
            pdu[1] = (byte)(length >> 16);
            pdu[0] = (byte)(length >> 24);

            int offset = 4;

            while (offset < length)
            {
                int remaining = length - offset;
                int available = bufferCount - bufferOffset;

                if (available == 0)
                {
                    // A PDU larger than the whole buffer is read straight into the result array,
                    // skipping a copy; e.g. with a 4096-byte buffer, a 10000-byte PDU takes this
                    // path until at most 4096 bytes remain.
                    if (remaining > readBuffer.Length)
                    {
                        int read = stream.Read(pdu, offset, remaining);
                        // A read of 0 bytes means the peer closed the connection; ReadLoop treats
                        // EndOfStreamException as a normal close.
                        if (read == 0)
                            throw new EndOfStreamException();

                        offset += read;
                        bufferOffset = 0;
                        bufferCount = 0;
                        continue;
                    }

                    available = stream.Read(readBuffer, 0, readBuffer.Length);
                    if (available == 0)
                        throw new EndOfStreamException();

                    bufferOffset = 0;
                    bufferCount = available;
                }

                // Copies at most what this PDU still needs; extra bytes stay in readBuffer as the
                // start of the next PDU.
                if (available > remaining)
                    available = remaining;

                Array.Copy(readBuffer, bufferOffset, pdu, offset, available);
                bufferOffset += available;
                offset += available;
            }

            if (Log.IsEnabled(LogLevel.Verbose))
                LogExtension.Trace(Log, StringTable.ejz(11086), pdu);

            return pdu;
        }

        /// <summary>
        /// Decodes the 4-byte big-endian command_length, refilling readBuffer when it runs dry, so
        /// the prefix may span two reads; e.g. bytes 00 00 01 2C give 300.
        /// </summary>
        private int ReadPduLength()
        {
            int length = 0;

            for (int i = 0; i < 4; i++)
            {
                if (bufferOffset == bufferCount)
                {
                    int read = stream.Read(readBuffer, 0, readBuffer.Length);
                    if (read == 0)
                        throw new EndOfStreamException();

                    bufferOffset = 0;
                    bufferCount = read;
                }

                // Byte i is shifted by 24, 16, 8, then 0 bits.
                length |= readBuffer[bufferOffset++] << 8 * (3 - i);
            }

            return length;
        }

        /// <summary>
        /// Wraps the socket in a NetworkStream that owns it, so disposing the stream also closes
        /// the socket.
        /// </summary>
        internal async Task ConnectSocket(Socket socket, EndPoint remoteEndPoint)
        {
            stream = new NetworkStream(socket, true);

            if (GetSslProtocols() != SslProtocols.None)
            {
                // The TLS target host is the address text for an IP endpoint, the host name for a
                // DNS endpoint, or ToString() for other endpoint types; the server certificate is
                // checked against it.
                string targetHost = remoteEndPoint.ToString();

                IPEndPoint ipEndPoint = remoteEndPoint as IPEndPoint;
                if (ipEndPoint != null)
                    targetHost = ipEndPoint.Address.ToString();

                DnsEndPoint dnsEndPoint = remoteEndPoint as DnsEndPoint;
                if (dnsEndPoint != null)
                    targetHost = dnsEndPoint.Host;

                // Certificate decisions go through ValidateServerCertificate, so handlers added
                // with AddCertificateValidation can override the default policy check.
                SslStream sslStream = new SslStream(stream, false, new RemoteCertificateValidationCallback(ValidateServerCertificate));

                // Client certificates from GetClientCertificates() are offered; revocation
                // checking is turned off by the false argument.
                await sslStream.AuthenticateAsClientAsync(targetHost, GetClientCertificates(), GetSslProtocols(), false);

                stream = sslStream;
            }
        }

        /// <summary>
        /// Adopts a socket that has already been accepted, optionally performs the server side of
        /// TLS with client certificates requested, and starts the reader just as a client connect
        /// does.
        /// </summary>
        internal async Task AuthenticateServerAsync(Socket socket, X509Certificate serverCertificate, SslProtocols enabledSslProtocols, RemoteCertificateValidationCallback onClientCertificateValidation)
        {
            this.socket = socket;
            closeHandled = false;

            SetRemoteEndPoint(socket.RemoteEndPoint);
            SetLocalEndPoint((IPEndPoint)socket.LocalEndPoint);

            ConfigureSocket(socket);

            stream = new NetworkStream(socket, true);

            if (serverCertificate != null)
            {
                SslStream sslStream = new SslStream(stream, false, onClientCertificateValidation);

                try
                {
                    // The true argument requests a client certificate; whether a missing or bad
                    // one is accepted is decided by onClientCertificateValidation.
                    await sslStream.AuthenticateAsServerAsync(serverCertificate, true, enabledSslProtocols, false);

                    if (sslStream.RemoteCertificate != null)
                        GetClientCertificates().Add(sslStream.RemoteCertificate);

                    stream = sslStream;
                }
                catch
                {
                    // The SslStream does not leave its inner stream open, so disposing it also
                    // closes the NetworkStream and the socket before the exception is rethrown.
                    sslStream.Dispose();
                    throw;
                }
            }

            OnConnected();
        }

        /// <summary>
        /// Writes and flushes asynchronously; it takes no lock, and exceptions reach the caller
        /// instead of triggering a disconnect.
        /// </summary>
        internal async Task WriteBytesAsync(byte[] data)
        {
            LogExtension.Trace(Log, StringTable.ejz(16004), data);

            await stream.WriteAsync(data, 0, data.Length);
            await stream.FlushAsync();
        }

        /// <summary>
        /// Sends one buffer synchronously and reports success as a bool; only write errors other
        /// than NotSupportedException and an aborted connection also start a disconnect.
        /// </summary>
        internal bool TrySendBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(StringTable.ejz(4612));

            if (disposed)
                throw new ObjectDisposedException(GetType().FullName);

            try
            {
                lock (writeLock)
                {
                    // The stream is null after CloseSocketAndStream, so a send during or after
                    // disconnect returns false instead of throwing.
                    if (stream == null || !stream.CanWrite)
                        return false;

                    if (Log.IsEnabled(LogLevel.Verbose))
                        LogExtension.Trace(Log, StringTable.ejz(11118), data);

                    stream.Write(data, 0, data.Length);
                    stream.Flush();

                    return true;
                }
            }
            catch (NotSupportedException)
            {
                return false;
            }
            catch (EndOfStreamException)
            {
            }
            catch (IOException ex)
            {
                SocketError socketError = SocketErrorHandler.GetSocketError(ex);

                // SocketError.Success is 0 and the generic error is -1, so this branch covers only
                // positive, specific socket error codes.
                if (socketError > SocketError.Success)
                {
                    // An aborted connection returns false without logging or disconnecting here;
                    // the reader normally sees the same failure and disconnects.
                    if (socketError == SocketError.ConnectionAborted)
                        return false;

                    SocketErrorHandler.LogSocketError(socketError, logger, StringTable.ejz(11148));
                }
                else
                    LogExtension.Error(Log, ex, StringTable.ejz(11174));
            }
            catch (Exception ex)
            {
                LogExtension.Error(Log, ex, StringTable.ejz(11174));
            }

            // Marking the writer stopped first makes ShutdownAsync skip connectionLostCallback and
            // the send-side shutdown for a stream that already failed.
            writerStopped.Set();
            Disconnect().ConfigureAwait(false);

            return false;
        }

        /// <summary>
        /// Moves the instance into the connected state and starts the reader; the step order
        /// matters to ReadLoop.
        /// </summary>
        internal void OnConnected()
        {
            try
            {
                LogExtension.Info(Log, string.Format(StringTable.ejz(11212), GetLocalEndPoint(), GetRemoteEndPoint()));

                // The flag must be cleared before the reader starts, or ReadLoop's while
                // (IsConnected()) test would end it at once.
                Interlocked.Exchange(ref disconnected, 0L);

                if (connectedHandler != null)
                    connectedHandler.Invoke(this, true);

                readerStopped.Reset();
                writerStopped.Reset();

                // Leftover bytes from an earlier connection are dropped so the new reader starts
                // at a fresh PDU boundary.
                bufferOffset = 0;
                bufferCount = 0;

                readerTask = StartReader();
            }
            catch (Exception ex)
            {
                LogExtension.Error(Log, ex, StringTable.ejz(11284));
            }
        }

        /// <summary>
        /// Closes whatever was opened, logs the message (with endpoints when the local one is
        /// known) and reports false to connectedHandler; its own exceptions are logged and
        /// swallowed.
        /// </summary>
        internal void HandleFailure(string message, Exception exception = null)
        {
            try
            {
                CloseSocketAndStream();

                if (GetLocalEndPoint() != null)
                    LogExtension.Error(Log, exception, StringTable.ejz(11338), GetLocalEndPoint(), GetRemoteEndPoint(), message);
                else
                    LogExtension.Error(Log, exception, StringTable.ejz(11408), message);

                if (connectedHandler != null)
                    connectedHandler.Invoke(this, false);
            }
            catch (Exception ex)
            {
                LogExtension.Error(Log, ex, StringTable.ejz(11284));
            }
        }

        /// <summary>
        /// On a disposed instance this returns a completed task and does nothing.
        /// </summary>
        public Task Disconnect()
        {
            if (disposed)
                return Task.FromResult(true);

            return connectionLock.RunExclusiveNoResultAsync(StringTable.ejz(11456), DisconnectCoreAsync);
        }

        private async Task DisconnectCoreAsync()
        {
            try
            {
                // The flag is set before shutdown so the reader loop's IsConnected check stops it
                // after its current read; once a disconnect has run the close handler for this socket,
                // a later one (the reader's or the caller's) returns at once, so it runs once.
                if (Interlocked.Exchange(ref disconnected, 1L) == 1L && closeHandled)
                    return;

                if (Log.IsEnabled(LogLevel.Debug))
                    LogExtension.Debug(Log, string.Format(StringTable.ejz(16036), GetLocalEndPoint(), GetRemoteEndPoint()));

                await ShutdownAsync().ConfigureAwait(false);

                CloseSocketAndStream();

                if (Log.IsEnabled(LogLevel.Debug))
                    LogExtension.Debug(Log, string.Format(StringTable.ejz(16102), GetLocalEndPoint(), GetRemoteEndPoint()));

                await RunCloseHandlerAsync();
                closeHandled = true;

                if (!keepLocalEndPoint)
                    SetLocalEndPoint(null);
            }
            catch (Exception ex)
            {
                LogExtension.Error(Log, ex, StringTable.ejz(16164));
            }
        }

        /// <summary>
        /// Shuts down the send side first if the writer is active, then waits for the reader to
        /// finish before shutting down the receive side.
        /// </summary>
        private async Task ShutdownAsync()
        {
            if (socket == null)
                return;

            try
            {
                if (!socket.Connected)
                    return;

                // An unset writer event means the connection was lost by a caller rather than by a
                // failed write, so connectionLostCallback runs before sends are stopped.
                if (!writerStopped.IsSet)
                {
                    ConnectionLostCallback callback = connectionLostCallback;
                    if (callback != null)
                        callback.Invoke();

                    if (Log.IsEnabled(LogLevel.Debug))
                        LogExtension.Debug(Log, string.Format(StringTable.ejz(16210), GetLocalEndPoint(), GetRemoteEndPoint()));

                    socket.Shutdown(SocketShutdown.Send);
                    writerStopped.Set();
                }

                // ReadLoop sets readerStopped in its finally block before calling Disconnect, so a
                // disconnect started by the reader does not wait on its own task.
                if (!readerStopped.IsSet)
                {
                    if (Log.IsEnabled(LogLevel.Debug))
                        LogExtension.Debug(Log, string.Format(StringTable.ejz(16264), GetLocalEndPoint(), GetRemoteEndPoint()));

                    await readerTask;

                    if (Log.IsEnabled(LogLevel.Debug))
                        LogExtension.Debug(Log, string.Format(StringTable.ejz(16352), GetLocalEndPoint(), GetRemoteEndPoint()));

                    socket.Shutdown(SocketShutdown.Receive);
                }
            }
            catch (Exception ex)
            {
                LogExtension.Error(Log, ex, StringTable.ejz(16412));
            }
        }

        /// <summary>
        /// Fields are copied to locals before disposal; both are set to null afterwards so later
        /// sends and state checks see no connection.
        /// </summary>
        private void CloseSocketAndStream()
        {
            Socket currentSocket = socket;
            if (currentSocket != null)
                currentSocket.Dispose();

            Stream currentStream = stream;
            if (currentStream != null)
                currentStream.Dispose();

            stream = null;
            socket = null;
        }

        /// <summary>
        /// LongRunning gives ReadLoop a dedicated thread, since it blocks in synchronous stream
        /// reads for the connection's lifetime.
        /// </summary>
        private Task StartReader()
        {
            return Task.Factory.StartNew(ReadLoop, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Exceptions from closeHandler are logged and swallowed so DisconnectCoreAsync still sets
        /// closeHandled and clears the local endpoint.
        /// </summary>
        internal async Task RunCloseHandlerAsync()
        {
            try
            {
                if (closeHandler != null)
                    await closeHandler();
            }
            catch (Exception ex)
            {
                LogExtension.Error(Log, ex, StringTable.ejz(16470));
            }
        }

        /// <summary>
        /// Reads the first chunk of the connection and checks it for a binary or text proxy header;
        /// on a match the parsed endpoints are returned and bufferOffset moves past the header.
        /// </summary>
        internal bool TryReadPdu(out EndpointParser.EndpointInfo endpointInfo)
        {
            endpointInfo = null;

            int count = FillReadBuffer();

            if (count > 16)
            {
                // The reader looks at readBuffer from bufferOffset, which FillReadBuffer has just
                // set to 0, over count bytes.
                BinaryBufferReader reader = new BinaryBufferReader(readBuffer, bufferOffset, count);

                if (count >= 16 && reader.MatchesBufferAtPosition(EndpointParser.ProxySignatures.BinaryHeader.Signature))
                {
                    endpointInfo = EndpointParser.ParseEndpointInfo(reader);
                    bufferOffset = reader.Position;
                    return true;
                }

                if (count >= 8 && reader.MatchesBufferAtPosition(EndpointParser.ProxySignatures.TextHeader.Prefix))
                {
                    endpointInfo = EndpointParser.ParseEndpointLine(reader);
                    bufferOffset = reader.Position;
                    return true;
                }
            }

            // With no header found, bufferOffset stays 0 and bufferCount holds the chunk, so
            // ReadPduBytes treats those bytes as the start of the first PDU.
            return false;
        }

        /// <summary>
        /// Replaces readBuffer's contents with one fresh read; the length is capped by the array,
        /// so a receive size raised from 4096 to 8192 still reads at most 4096 bytes.
        /// </summary>
        internal int FillReadBuffer()
        {
            int read = stream.Read(readBuffer, 0, Math.Min(receiveBufferSize, readBuffer.Length));

            if (read == 0)
                throw new EndOfStreamException();

            bufferOffset = 0;
            bufferCount = read;

            return read;
        }

        /// <summary>
        /// Lock-free add: the combined delegate is stored only if the field still holds the value
        /// it was built from, else the loop retries with the newer value.
        /// </summary>
        public void AddCertificateValidation(EventHandler<CertificateValidationEventArgs> handler)
        {
            EventHandler<CertificateValidationEventArgs> current = certificateValidation;
            EventHandler<CertificateValidationEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<CertificateValidationEventArgs> combined = (EventHandler<CertificateValidationEventArgs>)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref certificateValidation, combined, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Same compare-and-swap loop as AddCertificateValidation; removing a handler that is not
        /// registered leaves the field unchanged.
        /// </summary>
        public void RemoveCertificateValidation(EventHandler<CertificateValidationEventArgs> handler)
        {
            EventHandler<CertificateValidationEventArgs> current = certificateValidation;
            EventHandler<CertificateValidationEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<CertificateValidationEventArgs> remaining = (EventHandler<CertificateValidationEventArgs>)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref certificateValidation, remaining, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// When handlers exist, every one gets the same args and the final Accepted value decides;
        /// without handlers only a certificate with no policy errors is accepted.
        /// </summary>
        internal bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            try
            {
                if (certificateValidation != null)
                {
                    CertificateValidationEventArgs args = new CertificateValidationEventArgs(certificate, chain, sslPolicyErrors);
                    certificateValidation.Invoke(sender, args);
                    return args.Accepted;
                }

                return sslPolicyErrors == SslPolicyErrors.None;
            }
            catch (Exception ex)
            {
                LogExtension.Error(Log, ex, StringTable.ejz(2318));
                return false;
            }
        }

        /// <summary>
        /// Disconnect is started before disposed is set, because Disconnect returns without work on
        /// a disposed instance; the logger is disposed only after the disconnect task completes.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing && IsConnected())
                Disconnect().ContinueWith(DisposeLogger);

            // Set at once, so later ConnectAsync and TrySendBytes calls throw
            // ObjectDisposedException even while the disconnect is still running.
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the remote endpoint text, or an empty string before any endpoint is set.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(100);

            if (GetRemoteEndPoint() != null)
                sb.Append(GetRemoteEndPoint());

            return sb.ToString();
        }

        /// <summary>
        /// Runs on the dedicated reader thread, handing each PDU to dataHandler in arrival order
        /// until the connection ends, then starts a disconnect.
        /// </summary>
        private void ReadLoop()
        {
            Thread.CurrentThread.Name = string.Format(StringTable.ejz(11480), GetLocalEndPoint(), GetRemoteEndPoint());

            try
            {
                try
                {
                    bool firstRead = true;

                    // IsConnected is checked only between PDUs; a disconnect from elsewhere ends a
                    // blocked read by closing the stream, which surfaces as one of the exceptions
                    // below.
                    while (IsConnected())
                    {
                        // The proxy header can only lead the stream, so it is checked on the first
                        // pass only and only when proxy handling is enabled.
                        if (GetProxyEnabled() && firstRead)
                        {
                            EndpointParser.EndpointInfo endpointInfo;
                            if (TryReadPdu(out endpointInfo))
                                SetProxy(new ProxyEndpoint(endpointInfo.LocalEndPoint, endpointInfo.RemoteEndPoint));
                        }

                        firstRead = false;

                        byte[] pdu = ReadPduBytes();

                        // dataHandler runs on this thread, so a slow handler delays reading the
                        // next PDU.
                        if (dataHandler != null)
                            dataHandler.Invoke(pdu);
                    }
                }
                catch (EndOfStreamException)
                {
                    LogExtension.Debug(Log, string.Format(StringTable.ejz(11600), GetLocalEndPoint(), GetRemoteEndPoint()));
                }
                catch (SmppReaderException ex)
                {
                    LogExtension.Error(Log, ex, StringTable.ejz(11696), GetLocalEndPoint(), GetRemoteEndPoint());

                    if (errorHandler != null)
                        errorHandler.Invoke(ex);
                }
                catch (NotSupportedException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                catch (Exception ex)
                {
                    SocketError socketError = SocketErrorHandler.GetSocketError(ex);

                    // Positive socket error codes other than an aborted connection are logged
                    // through SocketErrorHandler; anything else is logged as a plain error.
                    if (socketError > SocketError.Success)
                    {
                        if (socketError != SocketError.ConnectionAborted)
                            SocketErrorHandler.LogSocketError(socketError, logger, StringTable.ejz(11750));
                    }
                    else
                        LogExtension.Error(Log, ex, StringTable.ejz(11782));
                }
            }
            finally
            {
                // Set before Disconnect so ShutdownAsync skips waiting for readerTask, which is
                // this very loop.
                readerStopped.Set();
                Disconnect().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Continuation for the disconnect started in Dispose; the logger is disposed only if it
        /// implements IDisposable.
        /// </summary>
        private void DisposeLogger(Task task)
        {
            if (logger is IDisposable)
                (logger as IDisposable).Dispose();
        }
    }
}
