using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Solsanex.SMPP;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;
using Xunit;

namespace Solsanex.Tests.SMPP
{
    public class ClientExtensionTests : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Not readonly: RetryUntilConnected swaps in a server on a fixed endpoint.
        /// </summary>
        private SmppServer server = new SmppServer(new IPEndPoint(IPAddress.Loopback, 0));
        private readonly SmppClient client = new SmppClient { ResponseTimeout = Wait };
        private int submits;

        public void Dispose()
        {
            // Recovery goes off first, so a test that turned it on does not reconnect during
            // teardown.
            client.ConnectionRecovery = false;
            client.Disconnect().Wait(Wait);
            server.Stop().Wait(Wait);
        }

        private async Task ConnectAndBind()
        {
            server.Start();
            Assert.True(await client.ConnectAsync(server.EndPoint));
            Assert.Equal(CommandStatus.ESME_ROK, (await client.BindAsync("esme", "secret")).Header.Status);
        }

        [Fact]
        public async Task SubmitBatchAndWaitForDelivery()
        {
            server.evClientSubmitSm += (sender, data) =>
            {
                // The id set here goes back in submit_sm_resp, and the receipt must carry the same
                // id for the pairing.
                string id = data.Response.MessageId = "id" + Interlocked.Increment(ref submits);
                var receipt = new Receipt { MessageId = id, State = MessageState.Delivered, SubmitDate = DateTime.Now, DoneDate = DateTime.Now };
                // Run on another task, so the handler returns without waiting on the deliver_sm.
                Task.Run(() => ((SmppServerClient)sender).Deliver(SMS.ForDeliver().From("200").To("100").Receipt(receipt)));
            };
            await ConnectAndBind();

            var batch = Enumerable.Range(0, 2).SelectMany(i => SMS.ForSubmit().From("100").To("200").Text("m" + i).DeliveryReceipt().Create(client));
            var results = (await client.SubmitBatchAndWaitForDeliveryAsync(batch, Wait)).ToList();

            Assert.Equal(2, results.Count);
            Assert.All(results, r => Assert.Equal(r.Item1.MessageId, r.Item2.Receipt.MessageId));
        }

        [Fact]
        public async Task ReceiptAfterItsBatchTimeoutReachesTheOtherHandlers()
        {
            server.evClientSubmitSm += (sender, data) =>
            {
                // The second submit is answered after 2 s and its receipt follows 300 ms later,
                // inside the 1 s wait. The first receipt comes 1.5 s after its answer, past the
                // wait, and must still reach evDeliverSm.
                int n = Interlocked.Increment(ref submits);
                if (n == 2)
                    Thread.Sleep(2000);
                string id = data.Response.MessageId = "id" + n;
                var receipt = new Receipt { MessageId = id, State = MessageState.Delivered, SubmitDate = DateTime.Now, DoneDate = DateTime.Now };
                Task.Delay(n == 1 ? 1500 : 300).ContinueWith(t => ((SmppServerClient)sender).Deliver(SMS.ForDeliver().From("200").To("100").Receipt(receipt)));
            };
            await ConnectAndBind();

            var batch = Enumerable.Range(0, 2).SelectMany(i => SMS.ForSubmit().From("100").To("200").Text("m" + i).DeliveryReceipt().Create(client));
            var waiting = client.SubmitBatchAndWaitForDeliveryAsync(batch, TimeSpan.FromSeconds(1));
            bool lateSeen = false;
            // Subscribed after the batch starts; the late receipt is still 1.5 s away.
            client.evDeliverSm += (sender, data) => lateSeen |= data.Receipt.MessageId == "id1";
            var results = (await waiting).ToList();

            Assert.Null(results.Single(r => r.Item1.MessageId == "id1").Item2);
            Assert.Equal("id2", results.Single(r => r.Item1.MessageId == "id2").Item2.Receipt.MessageId);
            Assert.True(lateSeen);
        }

        [Fact]
        public async Task SubmitWithRepeatResendsAThrottledMessage()
        {
            server.evClientSubmitSm += (sender, data) =>
            {
                if (Interlocked.Increment(ref submits) == 1)
                    data.Response.Header.Status = CommandStatus.ESME_RTHROTTLED;
                else
                    data.Response.MessageId = "ok";
            };
            await ConnectAndBind();
            client.ConnectionRecovery = true;

            // The first submit is throttled, then resent after 50 ms.
            var resp = await client.SubmitWithRepeatAsync(new SubmitSm(), TimeSpan.FromMilliseconds(50));

            Assert.Equal(CommandStatus.ESME_ROK, resp.Header.Status);
            Assert.Equal("ok", resp.MessageId);
            // Exactly one resend.
            Assert.Equal(2, submits);
        }

        [Fact]
        public async Task RetryUntilConnected()
        {
            var endPoint = Solsanex.Tests.MMS.MM7ServerTests.FreeEndPoint();

            // Retries every 100 ms up to 50 times, about 5 s in all.
            Task retry = client.RetryUntilConnectedAsync(endPoint, TimeSpan.FromMilliseconds(100), 50);
            await Task.Delay(300);
            // Nothing listens yet, so the retry must still be running.
            Assert.False(retry.IsCompleted);
            server = new SmppServer(endPoint);
            server.Start();

            Assert.Same(retry, await Task.WhenAny(retry, Task.Delay(Wait)));
            Assert.NotEqual(ConnectionStatus.Closed, client.Status);
        }
    }
}
