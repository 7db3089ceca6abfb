/*
 * Decodes incoming bytes into PDUs and routes them, sends requests and responses on the client's
 * send scheduler, and manages the keep-alive monitor and send throttling. ProcessReceivedBytes
 * turns raw data into a PDU, or into a GenericNack when reading fails, and hands it to
 * DispatchPdu. DispatchPdu passes requests to the registered command handler and then sends the
 * response. It matches responses and nacks to pending requests by sequence number. Requests queued
 * through EnqueueRequest are started only after an incoming request has been handled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Solsanex.SMPP.Common;
using Solsanex.SMPP.Logging;
using Solsanex.SMPP.PDU;

using Scheduling;

namespace Solsanex.SMPP
{
	/// <summary>
	/// Represents the basic functionality of SMPP client.
	/// </summary>
	public abstract partial class SmppClientBase : IDisposable
	{
		#region PDU events

		/// <summary>
		/// Each add or remove retries a compare-and-swap until no other thread has changed the
		/// delegate in between, so concurrent subscriptions are not lost.
		/// </summary>
		public event EnquireLinkEventHandler  evEnquireLink { add { Boolean rv; do { var oldValue = this.enquireLinkHandler; var newValue = (EnquireLinkEventHandler) Delegate.Combine(oldValue, value); rv = (Object) Interlocked.CompareExchange(ref this.enquireLinkHandler, newValue, oldValue) == (Object) oldValue; } while (!rv); } remove { Boolean rv; do { var oldValue = this.enquireLinkHandler; var newValue = (EnquireLinkEventHandler) Delegate.Remove(oldValue, value); rv = (Object) Interlocked.CompareExchange(ref this.enquireLinkHandler, newValue, oldValue) == (Object) oldValue; } while (!rv); } }
		public event UnBindEventHandler       evUnBind      { add { Boolean rv; do { var oldValue = this.unBindHandler     ; var newValue = (UnBindEventHandler      ) Delegate.Combine(oldValue, value); rv = (Object) Interlocked.CompareExchange(ref this.unBindHandler     , newValue, oldValue) == (Object) oldValue; } while (!rv); } remove { Boolean rv; do { var oldValue = this.unBindHandler     ; var newValue = (UnBindEventHandler      ) Delegate.Remove(oldValue, value); rv = (Object) Interlocked.CompareExchange(ref this.unBindHandler     , newValue, oldValue) == (Object) oldValue; } while (!rv); } }
		public event DataSmEventHandler       evDataSm      { add { Boolean rv; do { var oldValue = this.dataSmHandler     ; var newValue = (DataSmEventHandler      ) Delegate.Combine(oldValue, value); rv = (Object) Interlocked.CompareExchange(ref this.dataSmHandler     , newValue, oldValue) == (Object) oldValue; } while (!rv); } remove { Boolean rv; do { var oldValue = this.dataSmHandler     ; var newValue = (DataSmEventHandler      ) Delegate.Remove(oldValue, value); rv = (Object) Interlocked.CompareExchange(ref this.dataSmHandler     , newValue, oldValue) == (Object) oldValue; } while (!rv); } }

		#endregion PDU events

		internal         void StartKeepAlive()
		{
			RunKeepAliveMonitor(this.keepAliveMonitor, this.cancellationSource.Token);
		}
		private          void ThrottleSending()
		{
			// With no limit set, sending is never delayed and the stopwatch is not read.
			if (this.SendSpeedLimit == LimitRate.NoLimit) return;

			double elapsed = this.stopwatch.ElapsedMilliseconds - 20L;
			this.SendSpeedLimit.Throttle(this.cancellationSource.Token, elapsed);
		}
		private          Task StartRequestTask     (SmppRequest   pdu)
		{
			var sender = new RequestSender();
			sender.Client  = this;
			sender.Request = pdu;

			// The null check runs after the sender is built, so a null request throws before any
			// task is scheduled.
			if (sender.Request == null)
				throw new ArgumentNullException((string) GetResourceString(808));

			// Runs on the client's sendQueue scheduler; if the token is already cancelled, the
			// task ends cancelled without sending.
			return Task.Factory.StartNew(sender.Send, this.cancellationSource.Token, TaskCreationOptions.None, this.sendQueue);
		}
		private          Task DispatchResponseAsync (SmppResponse  pdu)
		{
			var sender = new ResponseSender();
			sender.Client   = this;
			sender.Response = pdu;

			if (sender.Response == null) throw new SmppException((string) GetResourceString(826));

			// On a closed connection the response is dropped, and an already completed task is
			// returned.
			if (this.Status == ConnectionStatus.Closed)
				return Task.FromResult(0);

			var task = new IdentifiedTask(1, sender.Send, this.cancellationSource.Token, TaskCreationOptions.None);

			task.Start(this.sendQueue);

			return task;
		}
		private          void AssignSequence(SmppHeader header)
		{
			// A nonzero sequence set by the caller is kept; only zero is replaced by the
			// generator's next number.
			if (header.Sequence == 0)
			{
				if (this.SequenceGenerator == null) throw new SmppException((string) GetResourceString(878));
				header.Sequence = NextSequenceNumber(this.SequenceGenerator);
			}
		}
		private          void ProcessReceivedBytes(Byte[] data)
		{
			SmppPDU pdu = null;

			try
			{
				var token = this.cancellationSource.Token;
				// Cancellation throws here and is not caught below, so DispatchPdu is skipped for
				// this data.
				token.ThrowIfCancellationRequested();

				var reader = new SmppReader(this.EncodingMapper);

				pdu = ReadPdu(reader, data);

				ApplyPduToClient(pdu, this);
				Logger.Debug(string.Format((string) GetResourceString(1196), pdu));
				OnPduReceiving(pdu);
			}
			catch (SmppReaderException ex)
			{
				Logger.Error(ex, (string) GetResourceString(1234));

				// A read failure becomes a GenericNack that carries the failed PDU's sequence and
				// the reader's status, so it goes through the same dispatch as a real nack.
				pdu = new GenericNack();
				pdu.Header.Sequence = GetReaderErrorSequence(ex);
				SetHeaderStatus(pdu.Header, ex.Status);
				ApplyPduToClient(pdu, this);
			}

			this.DispatchPdu(pdu);
		}
		private          void DispatchPdu(SmppPDU pdu)
		{
			try
			{
				// Every incoming PDU, request or not, counts as link activity for the keep-alive
				// monitor.
				if (this.keepAliveMonitor != null) SignalKeepAliveActivity(this.keepAliveMonitor);

				if (pdu is SmppRequest request)
				{
					var response = CreateResponse(request);

					if (response != null) ApplyPduToClient(response, this);

					if (this.commandHandlers.TryGetValue(GetHeaderCommand(request.Header), out var handler))
					{
						try
						{
							this.isDispatching.Value = true;
							// A handler exception is logged and swallowed, so the response is
							// still sent and queued requests still start.
							try { handler(request, response); } catch (Exception ex) { this.Logger.Error(ex, (string) GetResourceString(1270)); }
						}
						finally
						{
							this.isDispatching.Value = false;
						}
					}
					else
						this.Logger.Warn((string) GetResourceString(1316), GetHeaderCommand(request.Header));

					// The response is sent only after the handler returns, so any changes the
					// handler makes to it go out with it.
					if (response != null) this.DispatchResponseAsync(response);

					this.ProcessQueuedRequests();
				}
				else if (pdu is GenericNack nack)
				{
					this.Logger.Error((string) GetResourceString(1402) + GetHeaderStatus(nack.Header));

					// A nack with sequence 0 cannot be matched to a request and is only logged;
					// for example, a nack with sequence 5 completes and removes pending entry 5.
					if (nack.Header.Sequence != 0)
					{
						if (this.pendingRequests.TryRemove(nack.Header.Sequence, out var pending))
							SetPendingResponse(pending, nack);
						else
							this.Logger.Warn((string) GetResourceString(1468), nack);
					}
				}
				else if (pdu is SmppResponse resp)
				{
					// Removing the entry means a duplicate response with the same sequence only
					// triggers the warning.
					if (this.pendingRequests.TryRemove(resp.Header.Sequence, out var pending))
						SetPendingResponse(pending, resp);
					else
						this.Logger.Warn((string) GetResourceString(1468), resp);
				}
			}
			catch (Exception e) { this.Logger.Error(e, (string) GetResourceString(1696)); }
		}
		private          void ProcessQueuedRequests()
		{
			while (this.completionQueues.Value.Count > 0)
			{
				var waiter = new ReadyWaiter();

				// The request comes back from AsyncState, which EnqueueRequest set to the PDU.
				if (this.completionQueues.Value.TryDequeue(out waiter.Completion))
					this.StartRequestTask((SmppRequest) waiter.Completion.Task.AsyncState).ContinueWith(waiter.ProcessContinuation);
			}
		}
		private          Task EnqueueRequest(SmppRequest pdu)
		{
			// The PDU is stored as the completion's state so that ProcessQueuedRequests can later
			// recover and send it.
			var completion = new TaskCompletionSource<Boolean>(pdu);

			this.completionQueues.Value.Enqueue(completion);

			return completion.Task;
		}
	}
}
