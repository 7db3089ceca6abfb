namespace Solsanex.SMPP
{
	using System;
	using System.Threading.Tasks;

	public abstract partial class SmppClientBase : IDisposable
	{
		private async Task StopWorkersAsync()
		{
			// A session that never connected (a failed TLS handshake) has no workers to stop.
			if (cancellationSource == null)
			{
				await RaiseDisconnectedAsync().ConfigureAwait(false);
				return;
			}

			// Cancel first so both queue consumers stop waiting for new work and their awaits can
			// complete.
			cancellationSource.Cancel();

			await sendQueue.GetConsumerTask();
			sendQueue.Dispose();

			await receiveQueue.WaitForCompletionAsync();
			receiveQueue.Dispose();

			await RaiseDisconnectedAsync().ConfigureAwait(false);

			// Disposed last, after the disconnect event, so nothing awaited above still observes
			// its token.
			cancellationSource.Dispose();
		}
	}
}
