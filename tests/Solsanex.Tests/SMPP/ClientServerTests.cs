using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Solsanex.SMPP;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Logging;
using Solsanex.SMPP.PDU;
using Xunit;

namespace Solsanex.Tests.SMPP
{
    /// <summary>
    /// Bind swaps the static LogManager factory. Sharing the collection keeps tests that use it
    /// from running alongside.
    /// </summary>
    [Collection("LogManager")]
    public class ClientServerTests : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly SmppServer server = new SmppServer(new IPEndPoint(IPAddress.Loopback, 0));
        private readonly SmppClient client = new SmppClient();

        public ClientServerTests()
        {
            client.ResponseTimeout = Wait;
        }

        public void Dispose()
        {
            client.Disconnect().Wait(Wait);
            server.Stop().Wait(Wait);
        }

        private async Task<BindResp> ConnectAndBind()
        {
            server.Start();
            Assert.True(await client.ConnectAsync(server.EndPoint));
            return await client.BindAsync("esme", "secret");
        }

        /// <summary>
        /// The id follows the request's sequence number, so a test can check a response against its
        /// own header.
        /// </summary>
        private static void Submitted(object sender, SubmitSm data) => data.Response.MessageId = "id-" + data.Header.Sequence;

        [Fact]
        public async Task Bind()
        {
            SmppServerClient bound = null;
            server.evClientBind += (sender, data) => bound = (SmppServerClient)sender;

            var resp = await ConnectAndBind();

            Assert.Equal(CommandStatus.ESME_ROK, resp.Header.Status);
            Assert.Equal(ConnectionStatus.Bound, client.Status);
            Assert.Equal("esme", bound.SystemID);
            Assert.Equal(ConnectionMode.Transceiver, bound.BindingMode);

            // A client and a server log the licence status once made.
            var log = new LogLines();
            // Global state, reset in finally so other tests do not log into this list.
            LogManager.SetLoggerFactory(log);
            try
            {
                // Made and disposed at once; only the constructors' licence lines are wanted.
                new SmppServer(new IPEndPoint(IPAddress.Loopback, 0)).Dispose();
                new SmppClient().Dispose();
            }
            finally
            {
                LogManager.SetLoggerFactory(null);
            }
            Assert.Contains(log.Lines, line => line.StartsWith("SmppServer: ") && line.EndsWith("Trial version."));
            Assert.Contains(log.Lines, line => line.StartsWith("SmppClient: ") && line.EndsWith("Trial version."));
        }

        /// <summary>
        /// Every logger this factory hands out shares one line list and prefixes lines with its own
        /// name.
        /// </summary>
        private class LogLines : ILogFactory, ILog
        {
            private readonly string name;
            internal readonly List<string> Lines;

            internal LogLines(string name = "", List<string> lines = null)
            {
                this.name = name;
                Lines = lines ?? new List<string>();
            }

            public ILog GetLogger(string loggerName) => new LogLines(loggerName, Lines);
            public bool IsEnabled(LogLevel level) => true;
            /// <summary>
            /// Locked, since lines may be written from connection threads.
            /// </summary>
            public void Write(LogLevel level, string message, Exception ex, params object[] args) { lock (Lines) Lines.Add(name + ": " + string.Format(message, args)); }
        }

        [Fact]
        public async Task SubmitWithResponse()
        {
            SubmitSm received = null;
            server.evClientSubmitSm += (sender, data) => { received = data; Submitted(sender, data); };
            await ConnectAndBind();

            var resp = (await client.SubmitAsync(SMS.ForSubmit().From("Sender").To("447700900123").Text("Hello"))).Single();

            Assert.Equal(CommandStatus.ESME_ROK, resp.Header.Status);
            Assert.Equal("id-" + resp.Header.Sequence, resp.MessageId);
            // trial mode: the suffix is appended to an unsplit message
            Assert.Equal("Hello [trial]", received.GetMessageText(client.EncodingMapper));
            Assert.Equal("447700900123", received.DestinationAddress.Address);
        }

        [Fact]
        public async Task DeliverWithReceipt()
        {
            var delivered = new TaskCompletionSource<DeliverSm>();
            client.evDeliverSm += (sender, data) => delivered.TrySetResult(data);
            server.evClientSubmitSm += Submitted;
            await ConnectAndBind();
            var submitResp = await client.SubmitAsync(SMS.ForSubmit().From("Sender").To("447700900123").Text("Hello").DeliveryReceipt());

            var serverClient = server.ConnectedClients.Single();
            // The receipt names the id the server gave the submit.
            var receipt = new Receipt { MessageId = submitResp[0].MessageId, State = MessageState.Delivered, SubmitDate = DateTime.Now, DoneDate = DateTime.Now, DeliveredCount = 1 };
            var deliverResp = await serverClient.Deliver(SMS.ForDeliver().From("447700900123").To("Sender").Receipt(receipt));

            Assert.Equal(CommandStatus.ESME_ROK, deliverResp.Single().Header.Status);
            var deliver = await delivered.Task.WithTimeout(Wait);
            Assert.Equal(MessageTypes.SMSCDeliveryReceipt, deliver.MessageType);
            Assert.Equal(submitResp[0].MessageId, deliver.Receipt.MessageId);
            Assert.Equal(MessageState.Delivered, deliver.Receipt.State);

            // An accepted data_sm from the SMSC leaves the client bound.
            client.evDataSm += (sender, data) => { };
            Assert.Equal(CommandStatus.ESME_ROK, (await serverClient.SubmitData(new DataSm())).Header.Status);
            Assert.Equal(CommandStatus.ESME_ROK, (await client.SubmitAsync(new SubmitSm())).Header.Status);
        }

        [Fact]
        public async Task QueryCancelReplace()
        {
            server.evClientQuerySm += (sender, data) => { data.Response.MessageId = data.MessageId; data.Response.MessageState = MessageState.Enroute; };
            // Every cancel except one for c1 fails.
            server.evClientCancelSm += (sender, data) => { if (data.MessageId != "c1") data.Response.Header.Status = CommandStatus.ESME_RCANCELFAIL; };
            ReplaceSm replaced = null;
            server.evClientReplaceSm += (sender, data) => replaced = data;
            await ConnectAndBind();

            var query = await client.QueryAsync(new QuerySm { MessageId = "q1", SourceAddress = new SmeAddress("1234") });
            var cancel = await client.CancelAsync(new CancelSm { MessageId = "c1", SourceAddress = new SmeAddress("1234"), DestinationAddress = new SmeAddress("5678") });
            var cancelOther = await client.CancelAsync(new CancelSm { MessageId = "c2" });
            var replace = await client.ReplaceAsync(new ReplaceSm { MessageId = "r1", SourceAddress = new SmeAddress("1234") });

            Assert.Equal(new object[] { CommandStatus.ESME_ROK, "q1", MessageState.Enroute }, new object[] { query.Header.Status, query.MessageId, query.MessageState });
            Assert.Equal(CommandStatus.ESME_ROK, cancel.Header.Status);
            Assert.Equal(CommandStatus.ESME_RCANCELFAIL, cancelOther.Header.Status);
            Assert.Equal(CommandStatus.ESME_ROK, replace.Header.Status);
            Assert.Equal("r1", replaced.MessageId);
        }

        [Fact]
        public async Task EnquireLink()
        {
            var enquired = new TaskCompletionSource<bool>();
            // Enquire link events belong to each connection, so the handler is attached as the
            // client connects.
            server.evClientConnected += (sender, c) => c.evEnquireLink += (o, data) => enquired.TrySetResult(true);
            await ConnectAndBind();

            var resp = await client.EnquireLink();

            Assert.Equal(CommandStatus.ESME_ROK, resp.Header.Status);
            Assert.True(await enquired.Task.WithTimeout(Wait));
        }

        [Fact]
        public async Task UnbindAndDisconnect()
        {
            var unbound = new TaskCompletionSource<bool>();
            var disconnected = new TaskCompletionSource<bool>();
            // The first unbind is refused, the second accepted.
            server.evClientUnBind += (sender, data) => { if (unbound.TrySetResult(true)) data.Response.Header.Status = CommandStatus.ESME_RUNKNOWNERR; };
            server.evClientDisconnected += (sender, c) => disconnected.TrySetResult(true);
            await ConnectAndBind();
            var serverClient = server.ConnectedClients.Single();

            Assert.Equal(CommandStatus.ESME_RUNKNOWNERR, (await client.UnbindAsync()).Header.Status);
            // A refused unbind keeps the binding.
            Assert.Equal(ConnectionStatus.Bound, serverClient.Status);
            var resp = await client.UnbindAsync();
            // An accepted unbind leaves the connection open but unbound, so a deliver_sm to it is
            // not accepted.
            Assert.Equal(ConnectionStatus.Open, serverClient.Status);
            Assert.NotEqual(CommandStatus.ESME_ROK, (await serverClient.Deliver(new DeliverSm())).Header.Status);
            await client.Disconnect();

            Assert.Equal(CommandStatus.ESME_ROK, resp.Header.Status);
            Assert.True(await unbound.Task.WithTimeout(Wait));
            Assert.True(await disconnected.Task.WithTimeout(Wait));
            Assert.Equal(ConnectionStatus.Closed, client.Status);
        }

        [Fact]
        public async Task LostConnectionIsRecoveredAndBoundAgainInItsMode()
        {
            var modes = new System.Collections.Generic.List<ConnectionMode>();
            var recovered = new TaskCompletionSource<BindResp>();
            server.evClientBind += (sender, data) => modes.Add(((SmppServerClient)sender).BindingMode);
            client.evRecoverySucceeded += (sender, data) => recovered.TrySetResult(data);
            client.ConnectionRecovery = true;
            client.ConnectionRecoveryDelay = TimeSpan.FromMilliseconds(100);
            server.Start();
            Assert.True(await client.ConnectAsync(server.EndPoint));
            await client.BindAsync("esme", "secret", ConnectionMode.Transmitter);

            // The server drops the connection to start the client's recovery.
            await server.ConnectedClients.Single().Disconnect();

            Assert.Equal(CommandStatus.ESME_ROK, (await recovered.Task.WithTimeout(Wait)).Header.Status);
            // Both binds, the first and the recovery's, use the Transmitter mode asked for.
            Assert.Equal(new[] { ConnectionMode.Transmitter, ConnectionMode.Transmitter }, modes.ToArray());
        }

        [Fact]
        public async Task ConnectionEndedByABadLengthIsClosedOnceAndLeavesNoBytesForTheNext()
        {
            var closed = new TaskCompletionSource<bool>();
            client.evDisconnected += sender => closed.TrySetResult(true);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Assert.True(await client.ConnectAsync(listener.LocalEndpoint));

            // The peer sends a length too short for a PDU header, and more bytes after it.
            using (var socket = listener.AcceptTcpClient())
            {
                // The length 8 is below the 16-octet PDU header, and 8 more octets follow it.
                socket.GetStream().Write(new byte[] { 0, 0, 0, 8, 1, 2, 3, 4, 5, 6, 7, 8 }, 0, 12);
                // Waits for the client to close the connection before the socket is disposed.
                await closed.Task.WithTimeout(Wait);
            }
            listener.Stop();

            // Disconnecting the ended connection does not close it down a second time.
            await client.Disconnect();
            // The logger is set only after the first Disconnect, so any line would come from the
            // second.
            var log = new LogLines();
            client.Logger = log;
            await client.Disconnect();
            Assert.Empty(log.Lines);

            // The same client connects and binds again, so nothing of the bad stream is left over.
            Assert.Equal(CommandStatus.ESME_ROK, (await ConnectAndBind()).Header.Status);
        }

        [Fact]
        public async Task SubmitBeforeBindAndRefusedBindAreAnsweredWithTheirStatus()
        {
            server.evClientBind += (sender, data) => data.Response.Header.Status = CommandStatus.ESME_RINVPASWD; // refused: the server answers bind_fail
            server.Start();
            Assert.True(await client.ConnectAsync(server.EndPoint));

            var submit = await client.SubmitAsync(new SubmitSm());
            var bind = await client.BindAsync("esme", "wrong");

            // A submit before bind gets the client's own SMPPCLIENT_UNBOUND status.
            Assert.Equal(CommandStatus.SMPPCLIENT_UNBOUND, submit.Header.Status);
            // The handler's ESME_RINVPASWD reaches the client as ESME_RBINDFAIL, and the
            // connection stays open.
            Assert.Equal(CommandStatus.ESME_RBINDFAIL, bind.Header.Status);
            Assert.Equal(ConnectionStatus.Open, client.Status);
        }

        [Fact]
        public async Task ResponseTimeout()
        {
            // Blocks well past the 200 ms set below.
            server.evClientSubmitSm += (sender, data) => Thread.Sleep(800);
            await ConnectAndBind();
            // Lowered only after the bind, which still gets the 10 s.
            client.ResponseTimeout = TimeSpan.FromMilliseconds(200);

            var resp = await client.SubmitAsync(new SubmitSm());

            Assert.Equal(CommandStatus.SMPPCLIENT_RCVTIMEOUT, resp.Header.Status);
        }

        [Fact]
        public async Task ThrottledServer()
        {
            // Set per connection as it opens. With a limit of 1, the second of two back-to-back
            // submits is throttled.
            server.evClientConnected += (sender, c) => c.ReceiveSpeedLimit = 1;
            server.evClientSubmitSm += Submitted;
            await ConnectAndBind();

            var first = await client.SubmitAsync(new SubmitSm());
            var second = await client.SubmitAsync(new SubmitSm());

            Assert.Equal(CommandStatus.ESME_ROK, first.Header.Status);
            Assert.Equal(CommandStatus.ESME_RTHROTTLED, second.Header.Status);
        }

        [Fact]
        public async Task SendSpeedLimitSpacesTheRequests()
        {
            server.evClientSubmitSm += Submitted;
            await ConnectAndBind();
            client.SendSpeedLimit = 10; // one PDU per 100 ms

            var watch = System.Diagnostics.Stopwatch.StartNew();
            var resps = await client.SubmitAsync(Enumerable.Range(0, 4).Select(i => new SubmitSm()));

            Assert.All(resps, r => Assert.Equal(CommandStatus.ESME_ROK, r.Header.Status));
            // Four PDUs 100 ms apart leave three gaps, so at least 300 ms.
            Assert.True(watch.ElapsedMilliseconds >= 300, watch.ElapsedMilliseconds + " ms");
        }

        [Fact]
        public async Task GenericNack()
        {
            // A peer that answers the bind and then every request with generic_nack.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var peer = Task.Run(async () =>
            {
                using (var socket = await listener.AcceptTcpClientAsync())
                {
                    var stream = socket.GetStream();
                    var writer = new SmppWriter(stream);
                    // Two PDUs: the bind, then the submit.
                    for (int i = 0; i < 2; i++)
                    {
                        var length = new byte[4];
                        await stream.ReadAsync(length, 0, 4);
                        // command_length is big-endian, and the buffer holds the whole PDU.
                        var pdu = new byte[(length[0] << 24) | (length[1] << 16) | (length[2] << 8) | length[3]];
                        // ReadPDU parses from the length field, so the four octets already read go
                        // in first.
                        Array.Copy(length, pdu, 4);
                        for (int read = 4; read < pdu.Length;) read += await stream.ReadAsync(pdu, read, pdu.Length - read);
                        var request = new SmppReader().ReadPDU(pdu);
                        if (request is Bind bind) writer.WritePDU(new BindResp(bind));
                        else writer.WritePDU(new GenericNack(new SmppHeader(CommandSet.GenericNack, CommandStatus.ESME_RINVCMDID, request.Header.Sequence)));
                    }
                    // Keeps the socket open until the client closes it or sends more.
                    await stream.ReadAsync(new byte[1], 0, 1);
                }
            });
            try
            {
                Assert.True(await client.ConnectAsync(listener.LocalEndpoint));
                Assert.Equal(CommandStatus.ESME_ROK, (await client.BindAsync("esme", "secret")).Header.Status);

                var resp = await client.SubmitAsync(new SubmitSm());

                // The generic_nack comes back as the request's own response type, with a client
                // status.
                Assert.IsType<SubmitSmResp>(resp);
                Assert.Equal(CommandStatus.SMPPCLIENT_GENERIC_NACK, resp.Header.Status);
            }
            finally
            {
                listener.Stop();
            }
        }
    }

    internal static class TaskTimeout
    {
        /// <summary>
        /// Fails if the task is not done within the timeout. The final await passes on its result
        /// or exception, and the delay is not cancelled.
        /// </summary>
        internal static async Task<T> WithTimeout<T>(this Task<T> task, TimeSpan timeout)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(timeout)));
            return await task;
        }
    }
}
