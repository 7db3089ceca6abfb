using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP
{
	public static class SmppClientExtensions
	{
		/// <param name="retryCount">The default value is <see cref="int.MaxValue"/>.</param>
		/// <param name="token">The default value is <see cref="CancellationToken.None"/>.</param>
		public static Task RetryUntilConnectedAsync(
			this SmppClient client,
			string host,
			int port,
			TimeSpan retryDelay,
			int retryCount = int.MaxValue,
			CancellationToken token = default(CancellationToken))
		{
			return client.RetryUntilConnectedAsync(new DnsEndPoint(host, port, AddressFamily.InterNetwork), retryDelay, retryCount, token);
		}

		/// <summary>
		/// Keeps trying to connect until successful connection is established. 
		/// </summary>
		/// <param name="client"></param>
		/// <param name="endPoint"></param>
		/// <param name="retryDelay">The time to wait between attempts.</param>
		/// <param name="retryCount">The default value is <see cref="int.MaxValue"/>.</param>
		/// <param name="token">The default value is <see cref="CancellationToken.None"/>.</param>
		/// <returns></returns>
		public static async Task RetryUntilConnectedAsync(
			this SmppClient client, EndPoint endPoint, TimeSpan retryDelay, int retryCount = int.MaxValue,
			CancellationToken token = default(CancellationToken))
		{
			var tryNum = 0;
			// The connect is attempted only while neither cancellation nor retryCount stops the
			// loop; with retryCount 0 it never connects. A cancelled token throws out of the
			// delay.
			while (!token.IsCancellationRequested && tryNum < retryCount && !await client.ConnectAsync(endPoint))
			{
				tryNum++;
				await Task.Delay(retryDelay, token);
			}
		}

		/// <summary>
		/// Submit the message with awaiting the delivery receipt
		/// </summary>
		/// <param name="client"></param>
		/// <param name="batch"></param>
		/// <param name="deliveryTimeout">The timeout from after receiving the <see cref="SubmitSmResp"/> to then receiving the delivery receipt (<see cref="DeliverSm"/>)</param>
		/// <returns></returns>
		public static async Task<IEnumerable<Tuple<SubmitSmResp, DeliverSm>>> SubmitBatchAndWaitForDeliveryAsync(
			this SmppClient client, IEnumerable<SubmitSm> batch, TimeSpan deliveryTimeout)
		{
			var deliveryReceipts = new ConcurrentDictionary<string, DeliverSm>();
			// Each entry pairs the submit response with the completion source that the delivery
			// handler or the submitting lambda resolves; whichever side removes it first completes
			// it.
			var submitResponses = new ConcurrentDictionary<string, Tuple<SubmitSmResp, TaskCompletionSource<Tuple<SubmitSmResp, DeliverSm>>>>();
			DeliverSmEventHandler handler = (sender, deliver) =>
			{
				if (deliver.Receipt == null)
				{
					return;
				}

				// A receipt can arrive before the submit response has been registered under its
				// MessageId, so it is parked here for the submitting lambda to pick up.
				deliveryReceipts.TryAdd(deliver.Receipt.MessageId, deliver);

				Tuple<SubmitSmResp, TaskCompletionSource<Tuple<SubmitSmResp, DeliverSm>>> resp;
				if (submitResponses.TryRemove(deliver.Receipt.MessageId, out resp))
				{
					resp.Item2.SetResult(Tuple.Create(resp.Item1, deliver));
					// The parked copy is dropped once the waiting submit has been completed, so
					// only unmatched receipts remain in the dictionary.
					deliveryReceipts.TryRemove(deliver.Receipt.MessageId, out deliver);
				}
			};
			Func<SubmitSm, Task<Tuple<SubmitSmResp, DeliverSm>>> sendAndWaitDelivery = async submit =>
			{
				var tcs = new TaskCompletionSource<Tuple<SubmitSmResp, DeliverSm>>(
					TaskCreationOptions
						.RunContinuationsAsynchronously);
				// With no receipt requested the task would otherwise wait out the whole delivery
				// timeout, so it fails at once instead.
				if (submit.SMSCReceipt == SMSCDeliveryReceipt.NotRequested) // SMSC receipt not expected, return immediately
				{
					tcs.SetException(new SmppException($"SMSC delivery receipt was not requested on {submit}"));
					return await tcs.Task;
				}

				var resp = await client.SubmitAsync(submit).ConfigureAwait(false);
				if (resp.Header.Status == CommandStatus.ESME_ROK)
				{
					if (!submitResponses.TryAdd(resp.MessageId, Tuple.Create(resp, tcs)))
					{
						tcs.SetException(
							new SmppException($"Unable to match MessageId {resp.MessageId} to the delivery receipt"));
					}
					else
					{
						DeliverSm rcpt;
						Tuple<SubmitSmResp, TaskCompletionSource<Tuple<SubmitSmResp, DeliverSm>>> subm;
						// Closes the race where the receipt arrived between the submit response
						// and the TryAdd above: both entries are removed here and the task
						// completes immediately.
						if (deliveryReceipts.TryRemove(resp.MessageId, out rcpt) &&
						    submitResponses.TryRemove(resp.MessageId, out subm))
						{
							tcs.SetResult(Tuple.Create(resp, rcpt));
						}
					}
				}
				else
				{
					// A rejected submit gets no MessageId to match, so it completes with a null
					// receipt and the timeout race below returns it straight away.
					tcs.SetResult(Tuple.Create(resp, null as DeliverSm));
				}

				// The delay is cancelled once the result arrives, so a long timeout does not keep
				// a timer alive for every message in the batch.
				using (var cts = new CancellationTokenSource())
				{
					var delayTask = Task.Delay(deliveryTimeout, cts.Token);
					var completedTask = await Task.WhenAny(tcs.Task, delayTask);
					if (completedTask == tcs.Task)
					{
						cts.Cancel();
						return await tcs.Task;
					}

					// On timeout the result carries a null receipt; the entry is taken out of
					// submitResponses first, so a late receipt finds nothing to complete. When the
					// handler took it first, its result is awaited instead.
					if (submitResponses.TryRemove(resp.MessageId, out _))
						tcs.SetResult(Tuple.Create(resp, null as DeliverSm));
					return await tcs.Task;
				}
			};

			try
			{
				// The handler is attached before any submit, so receipts for early messages are
				// not missed; it is detached even when a submit throws.
				client.evDeliverSm += handler;
				return await Task.WhenAll(batch.Select(sendAndWaitDelivery));
			}
			finally
			{
				client.evDeliverSm -= handler;
				submitResponses.Clear();
			}
		}

		/// <summary>
		/// Submit the <see cref="SubmitSm"/> message with repeat on failure (CommandStatus like ESME_RTHROTTLED, ESME_RMSGQFUL) while submit operation ends with CommandStatus not equals to ESME_OK.
		/// The client must have <see cref="SmppClient.ConnectionRecovery"/> property set to true and work in bind mode otherwise throw exception.
		/// </summary>
		/// <param name="client"></param>
		/// <param name="requests"></param>
		/// <param name="repeatDelay">Delay before try to resubmit messages with failed submit operation</param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		public static async Task<IEnumerable<SubmitSmResp>> SubmitWithRepeatAsync(
			this SmppClient client, IEnumerable<SubmitSm> requests, TimeSpan repeatDelay,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			if (client.Status != ConnectionStatus.Bound)
			{
				throw new InvalidOperationException("Submit with repeat is available only in bind mode");
			}

			if (!client.ConnectionRecovery)
			{
				throw new InvalidOperationException(
					"You must enable ConnectionRecovery property to use submit with repeat");
			}

			// Starts signalled so the first pass is not blocked; a disconnect resets it and a
			// successful recovery sets it, so retries wait for the link to be re-bound.
			var evt = new ManualResetEventSlim(true);
			DisconnectedEventHandler disconnectHandler = o => evt.Reset();
			BindRespEventHandler recoveryHandler = (o, s) => evt.Set();

			try
			{
				client.evDisconnected += disconnectHandler;
				client.evRecoverySucceeded += recoveryHandler;

				var result = new List<SubmitSmResp>();
				var currentRequests = new List<SubmitSm>(requests);
				while (!cancellationToken.IsCancellationRequested && currentRequests.Count > 0)
				{
					var currentResult = await client.SubmitAsync(currentRequests);
					List<SubmitSmResp> toRepeat = new List<SubmitSmResp>();
					foreach (var resp in currentResult)
					{
						if (cancellationToken.IsCancellationRequested)
						{
							// Cancel repeating
							result.Add(resp);
							continue;
						}

						// Only throttling, a full queue, a lost connection or a receive timeout
						// are retried; every other status, including errors, is returned as final.
						if (resp.Header.Status == CommandStatus.SMPPCLIENT_NOCONN ||
						    resp.Header.Status == CommandStatus.SMPPCLIENT_RCVTIMEOUT ||
						    resp.Header.Status == CommandStatus.ESME_RTHROTTLED ||
						    resp.Header.Status == CommandStatus.ESME_RMSGQFUL ||
						    resp.Header.Status == CommandStatus.SMPPCLIENT_UNBOUND)
						{
							toRepeat.Add(resp);
						}
						else
						{
							result.Add(resp);
						}
					}

					// The list is rebuilt from toRepeat below; when nothing needs repeating the
					// loop ends here with all responses in result.
					currentRequests.Clear();
					if (toRepeat.Count <= 0)
					{
						break;
					}

					try
					{
						await Task.Delay(repeatDelay, cancellationToken);
						// Blocks the thread until recovery succeeds or the token is cancelled;
						// cancellation lands in the catch, which returns the failed responses
						// unchanged.
						evt.Wait(cancellationToken);
						currentRequests = toRepeat.Select(resp =>
						{
							// The sequence is reset to 0 before the request is sent again.
							resp.Request.Header.Sequence = 0;
							return resp.Request;
						}).ToList();
					}
					catch (OperationCanceledException)
					{
						// Cancel repeating
						result.AddRange(toRepeat);
						break;
					}
				}

				return result;
			}
			finally
			{
				client.evDisconnected -= disconnectHandler;
				client.evRecoverySucceeded -= recoveryHandler;
				evt.Dispose();
			}
		}

		/// <summary>
		/// Submit the <see cref="SubmitSm"/> message with repeat on failure (CommandStatus like ESME_RTHROTTLED, ESME_RMSGQFUL) while submit operation ends with CommandStatus not equals to ESME_OK.
		/// The client must have <see cref="SmppClient.ConnectionRecovery"/> property set to true and work in bind mode otherwise throw exception.
		/// </summary>
		/// <param name="client"></param>
		/// <param name="request"></param>
		/// <param name="repeatDelay">Delay before try to resubmit messages with failed submit operation</param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		public static async Task<SubmitSmResp> SubmitWithRepeatAsync(
			this SmppClient client, SubmitSm request, TimeSpan repeatDelay,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			// A single request yields one response, or null if cancellation came before any submit
			// ran.
			return (await client.SubmitWithRepeatAsync(new[] { request }, repeatDelay, cancellationToken)
					.ConfigureAwait(false))
				.FirstOrDefault();
		}
	}
}
