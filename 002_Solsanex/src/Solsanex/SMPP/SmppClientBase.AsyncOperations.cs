/*
 * Wraps SMPP requests (unbind, enquire link, data_sm) as awaitable calls that all go through
 * SendRequestAsync. The unbind and batch data_sm calls turn failed or cancelled sends into
 * response objects carrying client-side error statuses, so callers read a status instead of
 * catching exceptions.
 */
using System;

using System.Collections.Generic;



using System.Threading.Tasks;



using Solsanex.SMPP.Common;

using Solsanex.SMPP.Logging;

using Solsanex.SMPP.PDU;



namespace Solsanex.SMPP

{
	public abstract partial class SmppClientBase : IDisposable
	{
		/// <summary>

		/// Unbinds from SMSC

		/// </summary>
		public virtual async Task<UnBindResp> UnbindAsync()
		{
			var unBind = new UnBind();
			// The continuation runs whatever state the send ends in: cancellation is reported as
			// no connection and a fault as an unknown error.
			return await SendRequestAsync<UnBind, UnBindResp>(unBind).ContinueWith(o =>
			{
				if (o.IsCanceled)
				{
					var res = new UnBindResp(unBind);
					res.Header.Status = CommandStatus.SMPPCLIENT_NOCONN;
					return res;
				}
				if (o.IsFaulted)
				{
					var res = new UnBindResp(unBind);
					res.Header.Status = CommandStatus.SMPPCLIENT_UNKNOWNERROR;
					return res;
				}
				// Only a successful unbind moves the state back to Open, meaning still connected
				// but no longer bound.
				if (o.Result.Header.Status == CommandStatus.ESME_ROK)
				{
					this.connectionStatus = ConnectionStatus.Open;
				}
				return o.Result;
			})
			.ConfigureAwait(false);
		}

		/// <summary>

		/// Sends EnquireLink message to SMSC

		/// </summary>

		public virtual async Task<EnquireLinkResp> SendEnquireLinkAsync(EnquireLink enquireLink)
		{
			return await SendRequestAsync<EnquireLink, EnquireLinkResp>(enquireLink).ConfigureAwait(false);
		}

		/// <summary>

		/// Sends DataSm to SMSC

		/// </summary>

		public virtual async Task<DataSmResp> DataSmAsync(DataSm data)
		{
			return await SendRequestAsync<DataSm, DataSmResp>(data).ConfigureAwait(false);
		}

		/// <summary>

		/// Sends a list of DataSm to SMSC

		/// </summary>

		public virtual async Task<DataSmResp[]> DataSmAsync(DataSm[] pduList)
		{
			// All sends start before any is awaited, so they overlap; task index i matches pduList
			// index i.
			IList<Task> taskList = new List<Task>();
			DataSmResp[] array = new DataSmResp[pduList.Length];
			for (int i = 0; i < pduList.Length; i++)
			{
				var pdu = pduList[i];
				var t = this.DataSmAsync(pdu);
				taskList.Add(t);
			}
			await TaskEx.WhenAllCompleted(taskList);
			for (int i = 0; i < pduList.Length; i++)
			{
				var pdu = pduList[i];
				var t = (Task<DataSmResp>)taskList[i];
				DataSmResp r;
				// A failed send becomes its own error response, so the other results in the array
				// are kept.
				if ((t.IsFaulted) || (t.IsCanceled))
				{
					r = new DataSmResp(pdu);
					r.Header.Status = CommandStatus.SMPPCLIENT_UNKNOWNERROR;
				}
				else
				{
					r = t.Result;
				}
				array[i] = r;
			}
			return array;
		}

	}

}
