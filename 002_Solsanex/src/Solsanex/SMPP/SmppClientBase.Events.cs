/*
 * Keeps the client's event subscriber lists and calls them while shielding the client from
 * subscriber exceptions. The four public events are stored in fields that subscribers change
 * lock-free, and each invoker reads a field before calling it. Incoming requests (EnquireLink,
 * UnBind, DataSm) go to handlers that fill in the request's Response. When a handler throws or is
 * missing, the response status is set to an error code instead of the exception escaping. Raw
 * received buffers are split into response and request work on separate schedulers, and reader
 * failures become a GenericNack followed by ContinueDisconnect.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Logging;
using Solsanex.SMPP.PDU;
using Scheduling;

namespace Solsanex.SMPP
{
    public abstract partial class SmppClientBase : IDisposable
    {
        #region Events

        /// <summary>
        /// Occurs immediately before PDU is sent
        /// </summary>
        public event PduEventHandler evPduSending
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Lock-free add: build a new combined delegate from the value just read and store
                // it only if the field still holds that value. If another thread changed the field
                // in between, CompareExchange returns the newer list and the loop rebuilds from
                // it. For example, with A stored and B and C added at once, one thread stores A+B
                // and the other retries with A+B to store A+B+C, so neither subscriber is lost.
                PduEventHandler current = pduSendingHandler;
                PduEventHandler previous;
                do
                {
                    previous = current;
                    var combined = (PduEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref pduSendingHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                // Same retry loop as add. Delegate.Remove drops the last matching occurrence and
                // gives null when the list becomes empty, which the invokers treat as having no
                // subscribers.
                PduEventHandler current = pduSendingHandler;
                PduEventHandler previous;
                do
                {
                    previous = current;
                    var reduced = (PduEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref pduSendingHandler, reduced, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// Occurs immediately after PDU is received
        /// </summary>
        public event PduEventHandler evPduReceiving
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                PduEventHandler current = pduReceivedHandler;
                PduEventHandler previous;
                do
                {
                    previous = current;
                    var combined = (PduEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref pduReceivedHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                PduEventHandler current = pduReceivedHandler;
                PduEventHandler previous;
                do
                {
                    previous = current;
                    var reduced = (PduEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref pduReceivedHandler, reduced, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// Occurs when the connection is opened and connected
        /// </summary>
        public event ConnectedEventHandler evConnected
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                ConnectedEventHandler current = connectedHandler;
                ConnectedEventHandler previous;
                do
                {
                    previous = current;
                    var combined = (ConnectedEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref connectedHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                ConnectedEventHandler current = connectedHandler;
                ConnectedEventHandler previous;
                do
                {
                    previous = current;
                    var reduced = (ConnectedEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref connectedHandler, reduced, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// Occurs when the connection is terminated (nicely or not)
        /// </summary>
        public event DisconnectedEventHandler evDisconnected
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                DisconnectedEventHandler current = disconnectedHandler;
                DisconnectedEventHandler previous;
                do
                {
                    previous = current;
                    var combined = (DisconnectedEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref disconnectedHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                DisconnectedEventHandler current = disconnectedHandler;
                DisconnectedEventHandler previous;
                do
                {
                    previous = current;
                    var reduced = (DisconnectedEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref disconnectedHandler, reduced, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        #endregion

        #region Event invokers
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void HandleEnquireLink(EnquireLink enquireLink)
        {
            try
            {
                // With no subscriber the response keeps whatever status it already had.
                if (this.enquireLinkHandler == null)
                    return;

                this.enquireLinkHandler(this, enquireLink);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex, "An error occurred in one of EnquireLink event handlers.");
                // A throwing subscriber turns the reply into ESME_RSYSERR rather than letting the
                // exception reach the receive path.
                enquireLink.Response.Header.Status = CommandStatus.ESME_RSYSERR;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void HandleUnBind(UnBind data, bool hasParentSubscription = false)
        {
            try
            {
                // Read the field once so a concurrent unsubscribe can't null it between the check
                // and the call.
                var handler = unBindHandler;

                // Without a local handler and without a parent subscription the command is refused
                // with ESME_RINVCMDID. With a parent subscription the response is left as it is
                // for the parent to answer.
                if (handler == null && !hasParentSubscription)
                {
                    data.Response.Header.Status = CommandStatus.ESME_RINVCMDID;
                    Logger.Warn("Unexpected command {0}", data);
                    return;
                }

                if (handler == null)
                    return;

                handler(this, data);
                // Only a subscriber that accepts the unbind, leaving ESME_ROK, moves the
                // connection back to Open. A subscriber that sets any other status leaves the
                // connection state alone.
                if (data.Response.Header.Status == CommandStatus.ESME_ROK)
                {
                    connectionStatus = ConnectionStatus.Open;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred in one of UnBind event handlers.");
                data.Response.Header.Status = CommandStatus.ESME_RSYSERR;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void HandleDataSm(DataSm data, bool hasParentSubscription = false)
        {
            try
            {
                // Same rules as HandleUnBind: refuse with ESME_RINVCMDID only when neither a local
                // nor a parent subscriber exists. This method never changes the connection state.
                var handler = dataSmHandler;

                if (handler == null && !hasParentSubscription)
                {
                    data.Response.Header.Status = CommandStatus.ESME_RINVCMDID;
                    Logger.Warn("Unexpected command {0}", data);
                    return;
                }

                if (handler == null)
                    return;

                handler(this, data);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred in one of DataSm event handlers.");
                data.Response.Header.Status = CommandStatus.ESME_RSYSERR;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RaiseConnected(bool success)
        {
            // Snapshot taken before the try, so the null check and the call see the same list.
            ConnectedEventHandler handler = this.connectedHandler;

            try
            {
                if (handler != null)
                {
                    // A multicast call stops at the first subscriber that throws, so later
                    // subscribers miss this notification. The exception is logged and not
                    // rethrown.
                    handler(this, success);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred in one of Connected event handlers.");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual Task RaiseDisconnectedAsync()
        {
            // The handlers run synchronously before this returns, so the caller gets an
            // already-completed task.
            var task = Task.FromResult(true);

            try
            {
                if (disconnectedHandler != null)
                {
                    disconnectedHandler(this);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred in one of Disconnected event handlers.");
            }

            return task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueueReceivedBytes(byte[] buffer)
        {
            // Each buffer gets its own processor object holding the client and the bytes, and its
            // methods run as the task body.
            var processor = new ReceivedBytesProcessor();
            processor.client = this;
            processor.data = buffer;

            // Reads offset 4, so the buffer must hold at least five bytes. If that byte is 0x80
            // the buffer goes to ProcessResponse; any other value goes to ProcessRequest.
            if (processor.data[4] == 0x80)
            {
                // Response work runs on the default thread pool instead of the receive queue.
                // HideScheduler makes tasks started inside it see the default scheduler rather
                // than a custom one.
                new IdentifiedTask(1, new Action(processor.ProcessResponse), cancellationSource.Token, TaskCreationOptions.HideScheduler).Start(TaskScheduler.Default);
                return;
            }

            // Request work goes through the receiveQueue scheduler. Both paths use the client's
            // cancellation token.
            new Task(new Action(processor.ProcessRequest), cancellationSource.Token, TaskCreationOptions.HideScheduler).Start(receiveQueue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleReaderException(SmppReaderException ex)
        {
            // The nack carries the sequence and status recorded by the reader, so the peer can
            // match it to the PDU that failed to parse.
            var pdu = new GenericNack();

            pdu.Header.Sequence = ex.Sequence;
            pdu.Header.Status = ex.Status;

            // ContinueWith without options runs ContinueDisconnect once the dispatch task ends,
            // whether it succeeded, failed or was cancelled.
            DispatchResponseAsync(pdu).ContinueWith<Task>(ContinueDisconnect);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConnectionLost()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnPduSending(SmppPDU pdu)
        {
            try
            {
                // Snapshot read so the check and the call use the same delegate list.
                var handler = pduSendingHandler;

                if (handler == null)
                    return;

                // Runs on the sending path before the PDU goes out. An exception is logged and
                // swallowed so the send can continue.
                handler(this, pdu);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex, "An error occurred in one of PduSending event handlers.");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnPduReceiving(SmppPDU pdu)
        {
            try
            {
                // Same snapshot and swallow pattern as OnPduSending, applied to each received PDU.
                var handler = pduReceivedHandler;

                if (handler == null)
                    return;

                handler(this, pdu);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex, "An error occurred in one of PduSending event handlers.");
            }
        }

        #endregion

        #region IDisposable members
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // The client's teardown runs first. SuppressFinalize then keeps the runtime from
            // calling a finalizer on an object already released.
            DisposeClient(this, true);
            GC.SuppressFinalize(this);
        } 
        #endregion
    }
}
