/*
 * Watches an SMPP client's link and either probes it with enquire_link or drops it after a quiet
 * period. RunMonitor picks one mode, and each mode races a delay against a wait on the shared
 * _activitySignal lock. If the wait finishes first, the pending delay is cancelled and a new task
 * is started with a full delay, rather than looping in place. Stop releases that same lock.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using App.Timeouts;
using Concurrency;
using Solsanex.SMPP;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Logging;
using Solsanex.SMPP.PDU;

namespace Smpp.KeepAlive
{
	internal class KeepAliveMonitor : IDisposable
	{
		private readonly SmppClientBase _client;
		private readonly AsyncLock _activitySignal;

		internal KeepAliveMonitor(SmppClientBase client)
		{
			_client = client;
			_activitySignal = new AsyncLock();
		}

		#region Methods

		internal void RunMonitor(CancellationToken cancelToken)
		{
			// A positive enquire-link interval wins, so InactivityTimeout is ignored whenever both
			// are set; if neither is positive, no monitor starts.
			if (_client.EnquireLinkInterval > TimeSpan.Zero)
			{
				TimeoutExtensions.ObserveFaults(EnquireLinkTimerAsync(_client.EnquireLinkInterval, cancelToken));
				return;
			}

			if (_client.InactivityTimeout > TimeSpan.Zero)
			{
				TimeoutExtensions.ObserveFaults(InactivityDelayAsync(_client.InactivityTimeout, cancelToken));
			}
		}

		internal void Stop()
		{
			_activitySignal.Release();
		}

		#endregion

		#region Private Methods

		private async Task InactivityDelayAsync(TimeSpan inactivityTimeout, CancellationToken cancelToken)
		{
			using (var combinedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancelToken))
			{
				var checkInactivityDelayTask = Task.Delay(inactivityTimeout, combinedTokenSource.Token);
				Task activityTask = _activitySignal.WaitAsync();

				var completedTask = await Task.WhenAny(checkInactivityDelayTask, activityTask);

				// Only the delay can be cancelled here, which happens when the caller's token
				// fires; the chain then ends quietly.
				if (completedTask.IsCanceled)
					return;

				if (completedTask == activityTask)
				{
					// Cancelling the unused delay lets it end at once, and the restart uses a full
					// timeout measured from now.
					combinedTokenSource.Cancel();
					TimeoutExtensions.ObserveFaults(InactivityDelayAsync(_client.InactivityTimeout, cancelToken));
				}
				else
				{
					// The delay won the race, so the whole inactivity timeout passed without the
					// wait completing.
					_client.Logger.Warn(string.Format("EnquireLink timeout expired. Connection {0} terminated", _client));
					await _client.Disconnect();
				}
			}
		}

		[DebuggerStepThrough]
		private async Task EnquireLinkTimerAsync(TimeSpan interval, CancellationToken cancelToken)
		{
			try {
				using (var combinedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancelToken)) {
					var timeNotifierTask = Task.Delay(interval, combinedTokenSource.Token);
					Task activityTask = _activitySignal.WaitAsync();

					var completedTask = await Task.WhenAny(timeNotifierTask, activityTask);

					if (completedTask.IsCanceled)
						return;

					if (completedTask == activityTask)
					{
						combinedTokenSource.Cancel();
						TimeoutExtensions.ObserveFaults(EnquireLinkTimerAsync(_client.EnquireLinkInterval, cancelToken));
						return;
					}

					var enquireLinkRespPdu = await _client.EnquireLink();
					var status = enquireLinkRespPdu.Header.Status;

					// OK or no-connection re-arms at the normal interval; throttled or queue-full
					// retries after a fixed 5 seconds; any other status ends the chain and
					// disconnects the session.
					if (status == CommandStatus.ESME_ROK || status == CommandStatus.SMPPCLIENT_NOCONN)
					{
						TimeoutExtensions.ObserveFaults(EnquireLinkTimerAsync(_client.EnquireLinkInterval, cancelToken));
					}
					else if (status == CommandStatus.ESME_RTHROTTLED || status == CommandStatus.ESME_RMSGQFUL)
					{
						TimeoutExtensions.ObserveFaults(EnquireLinkTimerAsync(TimeSpan.FromSeconds(5), cancelToken));
					}
					else
					{
						// Something wrong with connection.
						_client.Logger.Warn(
							"Error EnquireLinkResp Received {0}. Sequence {1}, Connection {2} terminated",
							enquireLinkRespPdu.Header.Status,
							enquireLinkRespPdu.Header.Sequence,
							_client);

						_client.GetSession()?.Disconnect();
						return;
					}

					// Runs after the next timer has been started, releasing the lock that timer
					// waits on.
					Stop();
				}
			}
			catch (OperationCanceledException) {
				// Cancellation of the delay or of the client's token ends this timer without
				// error.
				return; // Task is canceled by timeout or by client. 
			}
		}

		#endregion

		#region Dispose

		//
		// Summary:
		//     Performs application-defined tasks associated with freeing, releasing, or
		//     resetting unmanaged resources.
		public void Dispose()
		{
			_activitySignal?.Dispose();
		}
		#endregion
	}
}
