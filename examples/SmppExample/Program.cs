using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Solsanex.SMPP;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;

namespace SmppExample
{
    /// <summary>
    /// An SMPP server and a client on 127.0.0.1: bind, submit_sm, a delivery receipt back, unbind.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Exit codes: 0 when the whole round trip succeeds, 1 on a connection or receipt failure,
        /// 2 on bad arguments.
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length != 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: SmppExample.exe <port>");
                return 2;
            }

            // A console app has no synchronization context, so blocking on the async run here does
            // not deadlock.
            return RunAsync(port).GetAwaiter().GetResult();
        }

        private static async Task<int> RunAsync(int port)
        {
            var server = new SmppServer(new IPEndPoint(IPAddress.Loopback, port));
            server.evClientBind += (sender, bind) => Console.WriteLine("server: bind from '{0}'", bind.SystemId);
            server.evClientSubmitSm += (sender, submit) =>
            {
                // The id comes from the PDU sequence number, e.g. sequence 2 gives "msg-2". The
                // receipt below carries it back to the client.
                submit.Response.MessageId = "msg-" + submit.Header.Sequence;
                Console.WriteLine("server: submit_sm from {0} to {1}: \"{2}\" -> message id {3}",
                    submit.SourceAddress, submit.DestinationAddress, submit.GetMessageText(EncodingMapper.Default), submit.Response.MessageId);
            };
            server.evClientUnBind += (sender, unbind) => Console.WriteLine("server: unbind");
            server.Start();

            var client = new SmppClient();
            var receipt = new TaskCompletionSource<DeliverSm>();
            // TrySetResult, so a second deliver_sm does not throw once the first has completed the
            // task.
            client.evDeliverSm += (sender, deliver) => receipt.TrySetResult(deliver);

            try
            {
                if (!await client.ConnectAsync(server.EndPoint))
                {
                    Console.Error.WriteLine("client: cannot connect to {0}", server.EndPoint);
                    return 1;
                }

                BindResp bindResp = await client.BindAsync("example", "secret");
                Console.WriteLine("client: bind_resp {0}", bindResp.Header.Status);

                SubmitSmResp[] submitResps = await client.SubmitAsync(SMS.ForSubmit().From("Example").To("447700900123").Text("Hello from SMPP").DeliveryReceipt());
                foreach (var resp in submitResps)
                    Console.WriteLine("client: submit_sm_resp {0}, message id {1}", resp.Header.Status, resp.MessageId);

                // The server sends the delivery receipt of the message to the client.
                var serverClient = server.ConnectedClients.Single();
                // The receipt is tied to the submit by the message id the server returned in
                // submit_sm_resp.
                await serverClient.Deliver(SMS.ForDeliver().From("447700900123").To("Example").Receipt(new Receipt
                {
                    MessageId = submitResps[0].MessageId,
                    SubmittedCount = 1,
                    DeliveredCount = 1,
                    SubmitDate = DateTime.Now,
                    DoneDate = DateTime.Now,
                    State = MessageState.Delivered,
                    ErrorCode = "0"
                }));

                // The receipt reaches the client through evDeliverSm, not as the result of
                // Deliver. It is therefore awaited separately, with a 10-second limit.
                if (await Task.WhenAny(receipt.Task, Task.Delay(TimeSpan.FromSeconds(10))) != receipt.Task)
                {
                    Console.Error.WriteLine("client: no delivery receipt");
                    return 1;
                }

                // Result does not block here because the task has already completed.
                DeliverSm deliverSm = receipt.Task.Result;
                Console.WriteLine("client: deliver_sm from {0}: receipt for {1}, state {2}", deliverSm.SourceAddress, deliverSm.Receipt.MessageId, deliverSm.Receipt.State);
                Console.WriteLine("client: receipt text \"{0}\"", deliverSm.GetMessageText(client.EncodingMapper));

                UnBindResp unbindResp = await client.UnbindAsync();
                Console.WriteLine("client: unbind_resp {0}", unbindResp.Header.Status);

                await client.Disconnect();
                Console.WriteLine("client: disconnected");
                return 0;
            }
            finally
            {
                // The server is stopped on every way out, including the early returns and
                // exceptions.
                await server.Stop();
            }
        }
    }
}
