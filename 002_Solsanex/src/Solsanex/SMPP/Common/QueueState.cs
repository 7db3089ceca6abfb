using System.Diagnostics;


namespace Solsanex.SMPP.Common
{

    /// <summary>
    /// Class represents queue state.
    /// </summary>
    public class QueueState
    {
        /// <summary>
        /// Creates the state from the send queue size, the receive queue size, the receive workers and the
        /// requests waiting for a response.
        /// </summary>
        public QueueState(int send, int receive, int receiveWorkers, int incomplete)
        {
            SendCount = send;
            ReceiveCount = receive;
            ReceiveWorkersCount = receiveWorkers;
            incompleteRequests = incomplete;
        }

        #region Fields

        /// <summary>
        /// Fields are hidden from the debugger so only the properties show up when inspecting an
        /// instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int sendCount;

        #region Description
        /// <summary>
        /// Incomplete requests in the queue ready to send.
        /// </summary>
        #endregion Description
        public int SendCount
        {
            get { return sendCount; }

            // Setters assign directly, with no locking or range check; callers updating a counter
            // from several threads must coordinate themselves.
            set
            {
                sendCount = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int sendWorkers;
        #region Description
        /// <summary>
        /// A number of workers processing requests in the queue ready to send.
        /// </summary>
        #endregion Description
        public int SendWorkersCount
        {
            get { return sendWorkers; }

            // Any int is accepted here, including negative values; nothing in this class keeps the
            // count consistent with SendCount.
            set
            {
                sendWorkers = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int recieveCount;
        #region Description
        /// <summary>
        /// A number of incomplete requests waiting for a response.
        /// </summary>
        #endregion Description
        public int ReceiveCount
        {
            get { return recieveCount; }

            set
            {
                recieveCount = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int recieveWorkers;
        #region Description
        /// <summary>
        /// A number of workers processing responses waiting for a response.
        /// </summary>
        #endregion Description
        public int ReceiveWorkersCount
        {
            get { return recieveWorkers; }

            set
            {
                recieveWorkers = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int incompleteRequests;
        #region Description
        /// <summary>
        ///  A number of requests that are processed so far.
        /// </summary>
        #endregion Description
        public int IncompleteRequests
        {
            get { return incompleteRequests; }
        }

        #endregion Fields

    }

}
