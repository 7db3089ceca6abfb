using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;
using System.Text;
using Solsanex.SMPP.Builders;
using System.Runtime.CompilerServices;

namespace Solsanex.SMPP
{

    public abstract partial class SmppClientBase : IDisposable
    {
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    if (GetSession().IsConnected())
                    {
                        // Writer and session are freed only after the disconnect task ends, so the
                        // disconnect can still use them; when the session is not connected,
                        // they are freed at once.
                        Disconnect().ContinueWith(DisposeWriterAndSession);
                    }
                    else
                    {
                        DisposeWriterAndSession(null);
                    }
                }

                // Set even when disposing is false, so a later call does nothing.
                isDisposed = true;
            }
        }

        /// <summary>
        /// Operation allows an ESME to check the 'health' of the network connection to the SMSC 
        /// in both the transmit and receive directions.
        /// </summary>
        public Task<EnquireLinkResp> EnquireLink()
        {
            return EnquireLink(new EnquireLink());
        }

        /// <summary>
        /// Operation allows an ESME to check the 'health' of the network connection to the SMSC 
        /// in both the transmit and receive directions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<EnquireLinkResp> EnquireLink(EnquireLink enquireLink)
        {
            // Yields null when the send returns no result or the response is not an
            // EnquireLinkResp.
            return (await SendPduAsync(enquireLink))?.Response as EnquireLinkResp;
        }

        /// <summary>
        /// The ESME may initiate an unbind operation.
        /// This is used to close an SMPP session. 
        /// </summary>
        public async Task<UnBindResp> UnBind()
        {
            // The second argument is false for unbind only; the other sends use the overload
            // without it.
            return (await SendPduAsync(new UnBind(), false))?.Response as UnBindResp;
        }


        /// <summary>
        /// The submit_data operation is used to transfer data from an ESME to 
        /// the SMSC.  It may be used for both mobile originated and mobile 
        /// terminated short messages.
        /// </summary>
        public async Task<DataSmResp> SubmitData(DataSm data)
        {
            return (await SendPduAsync(data))?.Response as DataSmResp;
        }

        /// <summary>
        /// The submit_data operation is used to transfer a list of data from an ESME to 
        /// the SMSC.
        /// </summary>
        public async Task<DataSmResp[]> SubmitData(params DataSm[] pduList)
        {
            var tasks = new List<Task<DataSmResp>>();
            foreach (var pdu in pduList)
            {
                var t = SubmitData(pdu);
                tasks.Add(t);
            }

            // If any submission faults, this await throws and no partial results are returned.
            await Task.WhenAll(tasks);

            // Every task has already finished after WhenAll, so Result does not block here;
            // results keep the order of pduList, and an empty list gives an empty array.
            return tasks.Select(t => t.Result).ToArray();
        }
        ///<inheritdoc/>
        public Task<DataSmResp[]> SubmitData(IDataSmBuilder builder)
        {
            return SubmitData(builder.Create(this.EncodingMapper));
        }

        ///<inheritdoc/>
        public virtual Task Disconnect()
        {
            return GetSession().Disconnect();
        }

        internal Task<bool> ProbeEndPoint(EndPoint endPoint) => GetSession().ConnectAsync(endPoint);

        private void HandleEnquireLinkRequest(SmppRequest request, SmppResponse response)
        {
            // A direct cast, so a request of another type throws here, while the unbind handler
            // below uses 'as'.
            var enquireLink = (EnquireLink)request;
            enquireLink.Response = response as EnquireLinkResp;

            HandleEnquireLink(enquireLink);
        }

        private void HandleUnBindRequest(SmppRequest request, SmppResponse response)
        {
            var unbind = request as UnBind;
            // If the request is not an UnBind, 'unbind' is null and this line throws.
            unbind.Response = response as UnBindResp;

            HandleUnBind(unbind, false);
        }

        private void SendBytes(byte[] packet)
        {
            // Throttling runs before the bytes go out, and the stopwatch restarts only after the
            // send attempt.
            ThrottleSending();
            GetSession().TrySendBytes(packet);
            this.stopwatch.Restart();
        }

        private Task ContinueDisconnect(Task task) => GetSession().Disconnect();

        private void DisposeWriterAndSession(Task task)
        {
            if (writer != null) writer.Dispose();

            var session = GetSession();
            if (session != null) session.Dispose();

            // Locks on the stopwatch itself, so other code that locks it is not stopped while it
            // is in use.
            lock (stopwatch)
            {
                stopwatch.Stop();
            }
        }

        #region ToString

        public override string ToString()
        {
            var stringBuilder = new System.Text.StringBuilder(100);

            // Each part is appended only when present, so a client with none of them gives an
            // empty string.
            if (RemoteEndPoint != null)
            {
                stringBuilder.Append(RemoteEndPoint);
            }

            if (!string.IsNullOrEmpty(SystemID))
            {
                stringBuilder.AppendFormat(" (System id '{0}')", SystemID);
            }

            if (!string.IsNullOrEmpty(SystemType))
            {
                stringBuilder.AppendFormat(" (System type '{0}')", SystemType);
            }

            return stringBuilder.ToString();
        }

        #endregion
    }
}
