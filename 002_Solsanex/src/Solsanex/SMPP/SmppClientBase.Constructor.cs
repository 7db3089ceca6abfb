using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using App.Smpp;
using Localization;
using PduExtensions;
using Scheduling;
using Smpp.KeepAlive;
using SmppTransport;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Logging;
using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP
{
    /// <summary>
    /// The constructor that joins the session, the writer, the queues and the keep-alive monitor, and the
    /// small helpers the other parts call.
    /// </summary>
    public abstract partial class SmppClientBase : IDisposable
    {
        /// <summary>
        /// The connection handlers are set before SetSession gets the connection. The encoding
        /// mapper has to exist before the writer, which takes it.
        /// </summary>
        protected SmppClientBase()
        {
            stopwatch = new Stopwatch();
            pendingRequests = new ConcurrentDictionary<uint, PendingRequest>();
            commandHandlers = new ConcurrentDictionary<CommandSet, Action<SmppRequest, SmppResponse>>();
            // Each thread gets its own queue of completions, created on first use.
            completionQueues = new ThreadLocal<ConcurrentQueue<TaskCompletionSource<bool>>>(() => new ConcurrentQueue<TaskCompletionSource<bool>>());
            // The flag is per thread and starts false.
            isDispatching = new ThreadLocal<bool>();

            var connection = new SmppConnection();
            connection.dataHandler = QueueReceivedBytes;
            connection.errorHandler = HandleReaderException;
            connection.closeHandler = StopWorkersAsync;
            connection.connectedHandler = new ConnectedEventHandler(InitializeConnection);
            connection.connectionLostCallback = new ConnectionLostCallback(OnConnectionLost);
            // Received bytes, reader errors, closing, connecting and connection loss all come back
            // to this client.
            SetSession(connection);

            encodingMapper = EncodingMapper.Default;
            writer = new SmppWriter(SendBytes, encodingMapper);
            keepAliveMonitor = new KeepAliveMonitor(this);
            sequenceGenerator = new SequenceGenerator();
            sendSpeedLimit = LimitRate.NoLimit;
            // Defaults: one worker, 60 s response timeout and 60 s enquire_link interval.
            workerThreads = 1;
            responseTimeout = TimeSpan.FromSeconds(60);
            enquireLinkInterval = TimeSpan.FromSeconds(60);
            // Defaults to the runtime type name, so each subclass logs under its own name.
            Name = GetType().Name;

            // enquire_link and unbind from the peer are always answered by these built-in
            // handlers.
            RegisterHandler(CommandSet.EnquireLink, HandleEnquireLinkRequest);
            RegisterHandler(CommandSet.Unbind, HandleUnBindRequest);
        }

        /// <summary>
        /// Sends a request through ExecuteAsync and returns it with its Response set (an error status from
        /// the client when it could not be sent or answered). Only unbind passes requireBound false;
        /// ExecuteAsync checks the session state itself.
        /// </summary>
        internal async Task<T> SendPduAsync<T>(T request, bool requireBound = true) where T : SmppRequest
        {
            // Only these three request types are handled; any other throws NotSupportedException
            // before anything is sent.
            switch ((SmppRequest)request)
            {
                case EnquireLink enquireLink:
                    enquireLink.Response = await ExecuteAsync<EnquireLink, EnquireLinkResp>(enquireLink).ConfigureAwait(false);
                    break;
                case UnBind unBind:
                    unBind.Response = await ExecuteAsync<UnBind, UnBindResp>(unBind).ConfigureAwait(false);
                    break;
                case DataSm dataSm:
                    dataSm.Response = await ExecuteAsync<DataSm, DataSmResp>(dataSm).ConfigureAwait(false);
                    break;
                default:
                    throw new NotSupportedException(request.GetType().Name);
            }
            return request;
        }

        /// <summary>
        /// Typed path: the response type is fixed by the request type, so no switch is needed.
        /// </summary>
        internal Task<TResponse> SendRequestAsync<TRequest, TResponse>(TRequest request)
            where TRequest : SmppRequest<TResponse>
            where TResponse : SmppResponse<TRequest>
        {
            return ExecuteAsync<TRequest, TResponse>(request);
        }

        #region Helpers

        /// <summary>
        /// Thin static wrappers that each forward one call to another type.
        /// </summary>
        private static object GetResourceString(int id) => StringTable.ejz(id);

        private static void RunKeepAliveMonitor(KeepAliveMonitor monitor, CancellationToken token) => monitor.RunMonitor(token);

        private static void SignalKeepAliveActivity(KeepAliveMonitor monitor) => monitor.Stop();

        private static uint NextSequenceNumber(ISequenceGenerator generator) => generator.NextSequenceNumber();

        private static SmppPDU ReadPdu(SmppReader reader, byte[] data) => reader.ReadPDU(data);

        private static void ApplyPduToClient(SmppPDU pdu, SmppClientBase client) => pdu.SetClient(client);

        private static uint GetReaderErrorSequence(SmppReaderException ex) => ex.Sequence;

        private static void SetHeaderStatus(SmppHeader header, CommandStatus status) => header.Status = status;

        private static SmppResponse CreateResponse(SmppRequest request) => PduHelpers.CreateResponse(request);

        private static CommandSet GetHeaderCommand(SmppHeader header) => header.Command;

        private static CommandStatus GetHeaderStatus(SmppHeader header) => header.Status;

        private static void SetPendingResponse(PendingRequest pending, SmppResponse response) => pending.SetResponse(response);

        private static void DisposeClient(SmppClientBase client, bool disposing) => client.Dispose(disposing);

        private static ILog GetLogger(string name) => LogManager.GetLogger(name);

        private static void SetConnectionName(SmppConnection connection, string name) => connection.SetLoggerName(name);

        private static string ConcatStrings(object a, object b) => string.Concat(a, b);

        private static int GetPendingCount(ConcurrentDictionary<uint, PendingRequest> requests) => requests.Count;

        private static void SetLocalEndPoint(SmppConnection connection, IPEndPoint endPoint) => connection.SetLocalEndPoint(endPoint);

        private static int GetReceiveBufferSize(SmppConnection connection) => connection.GetReceiveBufferSize();

        private static void SetReceiveBufferSize(SmppConnection connection, int value) => connection.SetReceiveBufferSize(value);

        private static CancellationToken GetCancellationToken(CancellationTokenSource source) => source.Token;

        private static void SetConnectionTimeout(SmppConnection connection, TimeSpan value) => connection.SetTimeout(value);

        private static bool IsConnectionReady(SmppConnection connection) => connection.IsConnected();

        #endregion

        #region Senders

        /// <summary>
        /// Writes a request on the send queue.
        /// </summary>
        private class RequestSender
        {
            internal SmppClientBase Client;
            internal SmppRequest Request;

            /// <summary>
            /// OnPduSending runs before the write, so it sees the PDU before its bytes go out.
            /// </summary>
            internal void Send()
            {
                Client.OnPduSending(Request);
                Client.writer.WritePDU(Request);
            }
        }

        /// <summary>
        /// Writes a response on the send queue.
        /// </summary>
        private class ResponseSender
        {
            internal SmppClientBase Client;
            internal SmppResponse Response;

            internal void Send()
            {
                Client.OnPduSending(Response);
                Client.writer.WritePDU(Response);
            }
        }

        /// <summary>
        /// Hands the bytes of one received PDU to ProcessReceivedBytes, from the task it runs in.
        /// </summary>
        private class ReceivedBytesProcessor
        {
            internal SmppClientBase client;
            internal byte[] data;

            /// <summary>
            /// Both entry points run the same processing of the received bytes.
            /// </summary>
            internal void ProcessResponse()
            {
                client.ProcessReceivedBytes(data);
            }

            internal void ProcessRequest()
            {
                client.ProcessReceivedBytes(data);
            }
        }

        /// <summary>
        /// Completes the task of a request queued while a handler ran, once the request was written.
        /// </summary>
        private class ReadyWaiter
        {
            internal TaskCompletionSource<bool> Completion;

            /// <summary>
            /// The outcome of the write task is copied onto the waiting source, with all inner
            /// exceptions kept. The Try calls leave a source that is already complete as it is.
            /// </summary>
            internal void ProcessContinuation(Task task)
            {
                if (task.IsFaulted)
                    Completion.TrySetException(task.Exception.InnerExceptions);
                else if (task.IsCanceled)
                    Completion.TrySetCanceled();
                else
                    Completion.TrySetResult(true);
            }
        }

        #endregion
    }
}
