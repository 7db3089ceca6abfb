using App.Smpp;
using App.Timeouts;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Logging;
using Solsanex.SMPP.PDU;
using PduExtensions;
using System;
using System.Threading.Tasks;

namespace Solsanex.SMPP
{
	partial class SmppClientBase
	{
		#region ExecuteAsync
		/// <summary>
		/// Sends a request on the session and awaits the reply with the same sequence number.
		/// Closed, unbound (except for Bind), cancelled or timed-out calls come back as an error
		/// response with a client status, not as an exception.
		/// </summary>
		public async Task<TResponse> ExecuteAsync<TRequest, TResponse>(TRequest request)
			where TRequest : SmppRequest<TResponse>
			where TResponse : SmppResponse<TRequest>
		{
			// check for null packet
			if (request == null)
				throw new ArgumentNullException(nameof(request));

			// select wait handle and subscribe for response
			PendingRequest handle = new PendingRequest(request);

			// The sequence is assigned inside the try, so the finally removes by the number just
			// assigned.
			try
			{
				// assign sequence number
				AssignSequence(request.Header);

				// ensure connection is open
				if (Status == ConnectionStatus.Closed)
					return PduHelpers.CastResponseWithStatus<TResponse>(request, CommandStatus.SMPPCLIENT_NOCONN);

				// check if bind required
				if (request.GetType() != typeof(Bind) && Status != ConnectionStatus.Bound)
					return PduHelpers.CastResponseWithStatus<TResponse>(request, CommandStatus.SMPPCLIENT_UNBOUND);

				// complete with an error response when the connection is cancelled
				using (TimeoutExtensions.RegisterCancellation<SmppResponse>(handle, cancellationSource.Token, () => PduHelpers.CastResponseWithStatus<TResponse>(request, CommandStatus.SMPPCLIENT_NOCONN)))
				{
					// Add handler for 'response'
					if (!pendingRequests.TryAdd(request.Header.Sequence, handle))
						throw new SmppException(string.Format(Strings.Error_SequenceAlreadyInUse, request.Header.Sequence));

					// execute pdu sending
					if (isDispatching.Value)
						await EnqueueRequest(request).ConfigureAwait(false);
					else
						await StartRequestTask(request).ConfigureAwait(false);

					// wait for response or timeout
					SmppResponse validResult = await TimeoutExtensions.WithTimeoutResponse<SmppResponse>(handle.Task, this.ResponseTimeout, () => PduHelpers.CastResponseWithStatus<TResponse>(request, CommandStatus.SMPPCLIENT_RCVTIMEOUT)).ConfigureAwait(false);

					// return simple response
					return (TResponse)validResult;
				}
			}
			catch (Exception ex)
			{
				// Any exception, including a sequence already in use, is logged here and then
				// rethrown unchanged.
				this.Logger.Error(ex, "An error occured during execution thread of SMPP library (connection stopping).");
				throw;
			}
			finally
			{
				// remove handler for this packet
				PendingRequest removed;
				// Runs on every exit path, including the early error returns, so a finished or
				// failed request never keeps its slot in pendingRequests.
				pendingRequests.TryRemove(request.Header.Sequence, out removed);
			}
		}
		#endregion
	}
}
