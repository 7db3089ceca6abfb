using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using App.Scheduling;
using App.Smpp;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Logging;
using Solsanex.SMPP.PDU;
using Scheduling;
using Smpp.KeepAlive;
using SmppTransport;

namespace Solsanex.SMPP
{
    /// <summary>
    /// SMPP client abstract class.
    /// </summary>
    public abstract partial class SmppClientBase : IDisposable
    {
        #region Private Fields

        private bool isDisposed;
        private CancellationTokenSource cancellationSource;
        private SmppConnection session;
        private DedicatedTaskScheduler sendQueue;
        private DedicatedThreadScheduler receiveQueue;
        private readonly Stopwatch stopwatch;
        private readonly SmppWriter writer;
        private int workerThreads;
        private string name;
        private readonly ConcurrentDictionary<uint, PendingRequest> pendingRequests;
        private readonly ConcurrentDictionary<CommandSet, Action<SmppRequest, SmppResponse>> commandHandlers;
        private readonly ThreadLocal<ConcurrentQueue<TaskCompletionSource<bool>>> completionQueues;
        private readonly KeepAliveMonitor keepAliveMonitor;
        private string systemId;
        private string systemType;
        private SmeAddress esmeAddress;
        private LimitRate sendSpeedLimit;
        private int receivedRequestQueueLimit;
        private int sendQueueLimit;
        private ISequenceGenerator sequenceGenerator;
        private EncodingMapper encodingMapper;
        private TimeSpan enquireLinkInterval;
        private TimeSpan responseTimeout;
        private TimeSpan inactivityTimeout;
        private ConnectionStatus connectionStatus;
        private readonly ThreadLocal<bool> isDispatching;
        private ILog logger;
        private EnquireLinkEventHandler enquireLinkHandler;
        private UnBindEventHandler unBindHandler;
        private DataSmEventHandler dataSmHandler;
        private ConnectedEventHandler connectedHandler;
        private DisconnectedEventHandler disconnectedHandler;
        private PduEventHandler pduReceivedHandler;
        private PduEventHandler pduSendingHandler;
        private static SmppClientBase defaultInstance;

        #endregion

        internal SmppConnection GetSession()
        {
            return session;
        }

        private void SetSession(SmppConnection value)
        {
            session = value;
        }

        #region Public Properties

        public ILog Logger
        {
            get => logger;
            set
            {
                // A NullLogger is kept on the client but not passed to the session, so the session
                // keeps the logger it had before.
                if (!(value is NullLogger))
                {
                    // Setting a non-null-logger value requires a session to exist.
                    GetSession().logger = value;
                }

                logger = value;
            }
        }

        /// <summary>
        /// ESME name.
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                name = value;
                // Assigning Name replaces Logger through its setter, so the session logger is
                // updated too.
                Logger = GetLogger(name);
                // The session connection name is derived from the new client name plus a fixed
                // suffix.
                SetConnectionName(GetSession(), ConcatStrings(name, GetResourceString(718)));
            }
        }

        /// <summary>
        /// Send/receive queue sizes.
        /// </summary>
        public QueueState Queue => new QueueState(
            sendQueue?.GetPendingCount() ?? 0,
            receiveQueue?.QueuedTaskCount() ?? 0,
            receiveQueue?.WorkerCount() ?? 0,
            GetPendingCount(pendingRequests));

        /// <summary>
        /// Remote IP end point.
        /// </summary>
        public EndPoint RemoteEndPoint => GetSession() != null ? (EndPoint)GetSession().GetRemoteEndPoint() : null;

        /// <summary>
        /// Local IP end point.
        /// </summary>
        public IPEndPoint LocalEndPoint
        {
            get => GetSession() != null ? (IPEndPoint)GetSession().GetLocalEndPoint() : null;
            set
            {
                // With no session, the assignment is ignored.
                if (GetSession() == null) return;

                SetLocalEndPoint(GetSession(), value);
            }
        }

        /// <summary>
        /// The size of the receive buffer.
        /// </summary>
        public int ReceiveBufferSize
        {
            // These buffer accessors call the session directly with no null check, unlike the
            // endpoint and timeout properties.
            get => GetReceiveBufferSize(GetSession());
            set => SetReceiveBufferSize(GetSession(), value);
        }

        /// <summary>
        /// The size of the send buffer.
        /// </summary>
        public int SendBufferSize
        {
            get => GetSession().GetSendBufferSize();
            set => GetSession().SetSendBufferSize(value);
        }

        /// <summary>
        /// SMSC system ID.
        /// </summary>
        public string SystemID
        {
            get => systemId;
            protected set => systemId = value;
        }

        /// <summary>
        /// SMSC system type.
        /// </summary>
        public string SystemType
        {
            get => systemType;
            set => systemType = value;
        }

        /// <summary>
        /// ESME address.
        /// </summary>
        public SmeAddress EsmeAddress
        {
            get => esmeAddress;
            set => esmeAddress = value;
        }

        /// <summary>
        /// Sending speed limit set on client side.
        /// </summary>
        public LimitRate SendSpeedLimit
        {
            get => sendSpeedLimit;
            set => sendSpeedLimit = value;
        }

        /// <summary>
        /// Worker threads count.
        /// </summary>
        public int WorkerThreads
        {
            get => workerThreads;
            set
            {
                // A running receive queue is updated at once; the field is also kept so the next
                // connect builds its receive queue with this value.
                if (receiveQueue != null)
                {
                    receiveQueue.AdjustWorkerCount(value);
                }

                workerThreads = value;
            }
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// TryAdd keeps the first handler registered for a command; a later registration for the
        /// same id is ignored, not replaced.
        /// </summary>
        internal void RegisterHandler(CommandSet id, Action<SmppRequest, SmppResponse> handler)
        {
            commandHandlers.TryAdd(id, handler);
        }
        #endregion

        #region Public Fields

        /// <summary>
        /// Received request queue max size.
        /// If the value is changed after client connection, the value will be updated on reconnection.
        /// </summary>
        public int ReceivedRequestQueueLimit
        {
            get => receivedRequestQueueLimit;
            set => receivedRequestQueueLimit = value;
        }

        /// <summary>
        /// Sending requests queue max size.
        /// If the value is changed after client connection, the value will be updated on reconnection.
        /// </summary>
        public int SendQueueLimit
        {
            get => sendQueueLimit;
            set => sendQueueLimit = value;
        }
        #endregion

        #region Public Methods

        private void InitializeConnection(object sender, bool success)
        {
            // Queues and a new cancellation source are built only when success is true; when it is
            // false, handlers are still raised but the queues from the previous connect stay in
            // place.
            if (success)
            {
                connectionStatus = ConnectionStatus.Open;

                // Each connect makes a new cancellation source whose token both new schedulers
                // receive.
                cancellationSource = new CancellationTokenSource();
                // The scheduler name combines the client name with the local and remote endpoints,
                // so the queues of each connection can be told apart.
                var name = $"{Name}_{LocalEndPoint}->{RemoteEndPoint}";

                // SendQueueLimit and ReceivedRequestQueueLimit are read only here, so changing
                // them takes effect on the next connect, as their summaries say.
                sendQueue = new DedicatedTaskScheduler(GetCancellationToken(cancellationSource), SendQueueLimit, name);
                receiveQueue = new DedicatedThreadScheduler(GetCancellationToken(cancellationSource), workerThreads, ReceivedRequestQueueLimit, name);
            }

            // Connected handlers are raised whether or not the queues were rebuilt.
            RaiseConnected(success);
        }

        #endregion

        #region ISmppClient Members

        /// <summary>
        /// Current sequence generator.
        /// </summary>
        public ISequenceGenerator SequenceGenerator
        {
            get => sequenceGenerator;
            set => sequenceGenerator = value;
        }

        /// <summary>
        /// Current encoding mapper for data coding.
        /// </summary>
        public EncodingMapper EncodingMapper
        {
            get => encodingMapper;
            set => encodingMapper = value;
        }

        /// <summary>
        /// Enquire link interval (sends enquire_link periodically)
        /// </summary>
        public TimeSpan EnquireLinkInterval
        {
            get => enquireLinkInterval;
            set => enquireLinkInterval = value;
        }

        /// <summary>
        /// Response waiting timeout
        /// </summary>
        public TimeSpan ResponseTimeout
        {
            get => responseTimeout;
            set => responseTimeout = value;
        }

        /// <summary>
        /// Waiting timeout using Transceiver.Connecting
        /// </summary>
        public TimeSpan ConnectionTimeout
        {
            // Returns zero when there is no session; setting it without a session is ignored.
            get => GetSession()?.GetTimeout() ?? TimeSpan.Zero;
            set
            {
                if (GetSession() != null)
                {
                    SetConnectionTimeout(GetSession(), value);
                }
            }
        }

        /// <summary>
        /// Client disconnect by inactivity (received bytes or sent requests) timeout.
        /// </summary>
        public TimeSpan InactivityTimeout
        {
            get => inactivityTimeout;
            set => inactivityTimeout = value;
        }

        /// <summary>
        /// Current connection status.
        /// </summary>
        public ConnectionStatus Status
        {
            get
            {
                // Status is also downgraded lazily on read: a status other than Closed becomes
                // Closed once the session no longer reports ready, and the getter stores that
                // result in the field.
                var isClosed = connectionStatus == ConnectionStatus.Closed;

                if (connectionStatus != ConnectionStatus.Closed)
                {
                    // The session is checked only while the cached status is not Closed, so a
                    // Closed client stays Closed on read until connectionStatus is set again.
                    isClosed = !IsConnectionReady(GetSession());
                }

                if (isClosed)
                {
                    // Reading Status can write the field, so the getter changes state; after one
                    // read reports Closed, later reads report Closed without asking the session.
                    connectionStatus = ConnectionStatus.Closed;
                }

                return connectionStatus;
            }
            // Derived classes set the status directly; reads may still lower it to Closed.
            protected set => connectionStatus = value;
        }
        #endregion
    }
}
