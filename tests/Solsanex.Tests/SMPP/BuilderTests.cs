using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Solsanex.SMPP;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Encodings;
using Solsanex.SMPP.Headers;
using Solsanex.SMPP.Multimedia;
using Solsanex.SMPP.Parameters;
using Solsanex.SMPP.PDU;
using Xunit;

namespace Solsanex.Tests.SMPP
{
    /// <summary>
    /// Checks that the SMS and MMS builders make the expected PDUs, bodies and splits, and that the
    /// composer joins the parts again.
    /// </summary>
    public class BuilderTests
    {
        /// <summary>
        /// Shared by the tests that keep the default encodings; a test that remaps an encoding
        /// builds its own mapper.
        /// </summary>
        private static readonly EncodingMapper Mapper = new EncodingMapper();

        [Fact]
        public void EachBuilderMakesItsPdus()
        {
            var at = new DateTime(2027, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            // "hi {1}" is 6 characters, and each brace takes a two-octet escape pair, so the short
            // message asserted below holds 8 octets.
            SubmitSm submit = SMS.ForSubmit().From("100").To("200").Text("hi {1}").DeliveryReceipt(SMSCDeliveryReceipt.SuccessOrFailure).DeliverAt(at).Create(Mapper).Single();
            Assert.Equal("200", submit.DestinationAddress.Address);
            // Absolute SMPP time: 27 01 02 03 04 05 for the date, then tenths 0, quarter-hour
            // offset 00 and '+'.
            Assert.Equal("270102030405000+", submit.ScheduledDeliveryTime);
            Assert.True(SmppTime.TryParse(submit.ScheduledDeliveryTime, out var parsed) && parsed.UtcDateTime == at);
            Assert.Equal(new byte[] { 0x68, 0x69, 0x20, 0x1B, 0x28, 0x31, 0x1B, 0x29 }, submit.UserData.ShortMessage);
            // SuccessOrFailure maps to registered_delivery 1.
            Assert.Equal(1, submit.RegisteredDelivery);

            var receipt = new Receipt { MessageId = "m1", State = MessageState.Delivered, ErrorCode = "000", SubmitDate = DateTime.Today, DoneDate = DateTime.Today, Text = "hi" };
            DeliverSm deliver = SMS.ForDeliver().From("200").To("100").Receipt(receipt).Create(Mapper).Single();
            Assert.Equal(MessageTypes.SMSCDeliveryReceipt, deliver.MessageType);
            Assert.Equal("m1", deliver.Parameters.Of<ReceiptedMessageIdParameter>().Single().MessageId);
            Assert.Contains("id:m1", deliver.GetMessageText(Mapper));

            DataSm data = SMS.ForData().From("100").To("200").Text("payload").Create(Mapper).Single();
            // data_sm carries the text in the message_payload parameter, in the octets the default
            // coding gives.
            Assert.Equal(Mapper.GetMessageBytes("payload", DataCodings.Default), data.Parameters[OptionalTags.MessagePayload]);

            SubmitMulti multi = SMS.ForSubmitMulti().From("100").To("200").To("201").ToListName("list").Text("hello").Create(Mapper).Single();
            // Two addresses plus the distribution list name make three destinations.
            Assert.Equal(3, multi.DestinationAddresses.Count);
            Assert.Equal("hello", multi.GetMessageText(Mapper));
        }

        [Fact]
        public async Task BuilderPdusTravelFromClientToServer()
        {
            // Port 0 lets the system pick a free port; server.EndPoint gives the one taken.
            var server = new SmppServer(new IPEndPoint(IPAddress.Loopback, 0));
            var client = new SmppClient { ResponseTimeout = TimeSpan.FromSeconds(10) };
            var received = new List<SmppRequest>();
            server.evClientSubmitSm += (sender, pdu) => received.Add(pdu);
            server.evClientDataSm += (sender, pdu) => received.Add(pdu);
            server.evClientSubmitMulti += (sender, pdu) => received.Add(pdu);
            try
            {
                server.Start();
                Assert.True(await client.ConnectAsync(server.EndPoint));
                await client.BindAsync("esme", "secret");

                await client.SubmitAsync(SMS.ForWapPush().From("100").To("200").Url("https://example.org/a").Title("A"));
                await client.SubmitAsync(Solsanex.SMPP.MMS.Notification(new MMSNotification { TransactionId = "T1", ContentLocation = "http://mmsc/m1" }).To("200"));
                await client.SubmitData(SMS.ForData().From("100").To("200").Text("data"));
                await client.SubmitAsync(SMS.ForSubmitMulti().From("100").To("200").To("201").Text("multi"));

                // The handlers run before the server answers, so after four awaited submits all
                // four are recorded in order.
                Assert.Equal(4, received.Count);
                var push = (SubmitSm)received[0];
                // Bit 0x40 of esm_class marks a user data header.
                Assert.Equal(0x40, push.EsmClass & 0x40);
                Assert.Equal(DataCodings.Class1ME8Bit, push.DataCoding);
                Assert.Equal(2948, push.UserData.Headers.Of<ApplicationPortAddressingScheme16bit>().Single().DestinationPort);
                Assert.Equal(new byte[] { 0x0E, 0x03, 0x65 }, push.UserData.ShortMessage.Skip(10).Take(3));
                // Octets 3 to 5 end the push header as in
                // MmsNotificationAndDeliveryBodiesDecodeToTheirFields, and 0x8C 0x82 is the first
                // field asserted there.
                Assert.Equal(new byte[] { 0xBE, 0xAF, 0x84, 0x8C, 0x82 }, ((SubmitSm)received[1]).UserData.ShortMessage.Skip(3).Take(5));
                // StartsWith, because the client may append the trial suffix when it sends an
                // unsplit message.
                Assert.StartsWith("data", ((DataSm)received[2]).GetMessageText(client.EncodingMapper));
                Assert.Equal(2, ((SubmitMulti)received[3]).DestinationAddresses.Count);
            }
            finally
            {
                await client.Disconnect();
                await server.Stop();
            }
        }

        public static IEnumerable<object[]> LongMessages()
        {
            // an escape pair falls on the first part's limit
            string gsm = new string('x', 152) + string.Concat(Enumerable.Repeat("{€} ", 40));
            string ucs2 = string.Concat(Enumerable.Repeat("Длинное сообщение в UCS2. ", 10));
            // Worked: 152 x's plus 40 groups of 6 septets make 392. Part one stops at 152 rather
            // than split an escape pair, and the rest fill 153 + 87, so there are 3 parts of at
            // most 153 octets.
            yield return new object[] { gsm, DataCodings.Default, false, false, 3, 153 };
            // Packed, 153 septets take 134 octets.
            yield return new object[] { gsm, DataCodings.Default, false, true, 3, 134 };
            // 26 characters times 10 gives 260 UCS2 characters, or 520 octets. SAR adds no header,
            // so each part holds 140 octets (70 characters), which makes 4 parts.
            yield return new object[] { ucs2, DataCodings.UCS2, true, false, 4, 140 };
        }

        [Theory]
        [MemberData(nameof(LongMessages))]
        public void LongMessageIsSplitAndJoinedAgain(string text, DataCodings coding, bool sar, bool packed, int parts, int maxLength)
        {
            // A fresh mapper, because MapEncoding would change the shared one for the other tests.
            var mapper = new EncodingMapper();
            if (packed)
                mapper.MapEncoding(DataCodings.Default, new GSMPackedEncoding());
            var builder = SMS.ForSubmit().From("100").To("200").Coding(coding);
            if (sar)
                builder.ConcatenationInSAR(7);
            else
                builder.ConcatenationInUDH(7);
            SubmitSm[] pdus = builder.Text(text).Create(mapper);
            Assert.Equal(parts, pdus.Length);

            var composer = new MessageComposer();
            string joined = null;
            composer.evFullMessageReceived += (sender, args) => joined = args.Text;
            // Parts go in last first and after a serialize/deserialize round trip, so the join
            // must depend neither on order nor on the builder's objects.
            foreach (SubmitSm pdu in pdus.Reverse())
            {
                Assert.True(pdu.UserData.ShortMessage.Length <= maxLength);
                composer.AddMessage(pdu.Serialize(mapper).Deserialize<SubmitSm>(mapper));
            }
            Assert.Equal(text, joined);
        }

        [Fact]
        public void SarPartsLeaveRoomForTheUserDataHeaders()
        {
            var port = new ApplicationPortAddressingScheme16bit(0x0B84, 0x23F0);
            SubmitSm[] data = SMS.ForSubmit().From("100").To("200").ConcatenationInSAR(7).AddUserDataHeader(port).Data(new byte[300]).Create(Mapper);
            SubmitSm[] text = SMS.ForSubmit().From("100").To("200").ConcatenationInSAR(7).AddUserDataHeader(port).Coding(DataCodings.UCS2).Text(new string('ж', 150)).Create(Mapper);
            // The port header takes 7 octets, leaving 133 per part. 300 data octets make 3 parts,
            // and 150 UCS2 characters at 66 per part (132 octets) make 3 more.
            Assert.Equal(6, data.Length + text.Length);
            Assert.All(data.Concat(text), pdu => Assert.True(SmppWriter.GetLength(pdu.UserData.Headers) + pdu.UserData.ShortMessage.Length <= 140));
        }

        [Fact]
        public void MissingSegmentEndsInTheTimeoutEvent()
        {
            // 400 septets split into 3 parts of at most 153.
            SubmitSm[] pdus = SMS.ForSubmit().From("100").To("200").Text(new string('x', 400)).Create(Mapper);
            var composer = new MessageComposer { Timeout = TimeSpan.FromMilliseconds(100) };
            var timedOut = new ManualResetEventSlim();
            MessageEventHandlerArgs result = null;
            composer.evFullMessageTimeout += (sender, args) => { result = args; timedOut.Set(); };
            composer.AddMessage(pdus[0]);
            // Part two is never added.
            composer.AddMessage(pdus[2]);

            Assert.True(timedOut.Wait(5000));
            Assert.Null(result.Parts[1]);
            // The missing part leaves a null slot, and the text still starts with the first part's
            // 153 characters.
            Assert.StartsWith(new string('x', 153), result.Text);

            // without subscribers the timed-out parts go as well; a single message is its own last segment
            var quiet = new MessageComposer { Timeout = TimeSpan.FromMilliseconds(100) };
            quiet.AddMessage(pdus[0]);
            // pdus[0] is the first of three parts.
            Assert.False(quiet.IsLastSegment(pdus[0]));
            // The 100 ms timeout clears the entry even with nobody listening to the event.
            Assert.True(SpinWait.SpinUntil(() => !quiet.Items.Any(), 5000));
            Assert.True(quiet.IsLastSegment(SMS.ForSubmit().From("100").To("200").Text("x").Create(Mapper).Single()));
        }

        [Fact]
        public void WapPushBodyDecodesToUrlTitleAndTransactionId()
        {
            SubmitSm push = SMS.ForWapPush().From("100").To("200").TransactionId(9).Url("http://www.example.com/news").Title("News").Create(Mapper).Single();
            Assert.Equal(new ushort[] { 2948, 9200 }, push.UserData.Headers.Of<ApplicationPortAddressingScheme16bit>().Select(h => new[] { h.DestinationPort, h.OriginatorPort }).Single());

            byte[] body = push.UserData.ShortMessage;
            // The first octet is the transaction id 9 given above.
            Assert.Equal(new byte[] { 9, 0x06, 0x01, 0xAE, 0x02, 0x05, 0x6A, 0x00, 0x45, 0xC6 }, body.Take(10));
            var prefixes = new Dictionary<byte, string> { { 0x0B, "" }, { 0x0C, "http://" }, { 0x0D, "http://www." }, { 0x0E, "https://" }, { 0x0F, "https://www." } };
            var suffixes = new Dictionary<byte, string> { { 0x85, ".com/" }, { 0x86, ".edu/" }, { 0x87, ".net/" }, { 0x88, ".org/" } };
            int i = 10;
            string url = prefixes[body[i++]];
            // The URL runs up to the 0x07 octet. Each step is either an inline string opened by
            // 0x03 or one suffix code.
            while (body[i] != 0x07)
                url += body[i] == 0x03 ? InlineString(body, ref i) : suffixes[body[i++]];
            // Steps over the 0x07 octet and the one after it to reach the title string.
            i += 2;
            Assert.Equal("http://www.example.com/news", url);
            Assert.Equal("News", InlineString(body, ref i));
            Assert.Equal(new byte[] { 0x01, 0x01 }, body.Skip(i));
        }

        [Fact]
        public void MmsNotificationAndDeliveryBodiesDecodeToTheirFields()
        {
            var notification = new MMSNotification { TransactionId = "T1", From = "+100/TYPE=PLMN", Subject = "Hello", MessageSize = 30000, MessageClass = MMSMessageClass.Personal, Expiry = TimeSpan.FromDays(2), ContentLocation = "http://mmsc/m1" };
            SubmitSm pdu = Solsanex.SMPP.MMS.Notification(notification).From("100").To("200").TransactionId(3).Create(Mapper).Single();
            byte[] body = pdu.UserData.ShortMessage;
            // Starts with the transaction id 3 given to the builder.
            Assert.Equal(new byte[] { 3, 0x06, 0x03, 0xBE, 0xAF, 0x84 }, body.Take(6));
            Dictionary<byte, byte[]> fields = MmsFields(body.Skip(6).ToArray());
            Assert.Equal(new byte[] { 0x82 }, fields[0x8C]);
            Assert.Equal("T1\0", Encoding.ASCII.GetString(fields[0x98]));
            Assert.Equal(new byte[] { 0x90 }, fields[0x8D]);
            Assert.Equal(0x80, fields[0x89][1]);
            Assert.Equal("+100/TYPE=PLMN\0", Encoding.ASCII.GetString(fields[0x89], 2, fields[0x89].Length - 2));
            // A long-integer: length 2, then 0x7530 = 30000, the message size.
            Assert.Equal(new byte[] { 2, 0x75, 0x30 }, fields[0x8E]);
            // Value-length 5, then 0x81 and the three-octet long-integer 0x02A300 = 172800
            // seconds, the two-day expiry.
            Assert.Equal(new byte[] { 5, 0x81, 3, 0x02, 0xA3, 0x00 }, fields[0x88]);
            Assert.Equal("http://mmsc/m1\0", Encoding.ASCII.GetString(fields[0x83]));

            var delivery = new MMSDelivery { MessageId = "m1", To = "+200/TYPE=PLMN", Date = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc), Status = MMSStatus.Retrieved };
            body = Solsanex.SMPP.MMS.Delivery(delivery).To("200").Create(Mapper).Single().UserData.ShortMessage;
            fields = MmsFields(body.Skip(6).ToArray());
            Assert.Equal(new byte[] { 0x86 }, fields[0x8C]);
            Assert.Equal("m1\0", Encoding.ASCII.GetString(fields[0x8B]));
            // Length 4, then 0x5E0BE100 = 1577836800 seconds, the given date as Unix time.
            Assert.Equal(new byte[] { 4, 0x5E, 0x0B, 0xE1, 0x00 }, fields[0x85]);
            Assert.Equal(new byte[] { 0x81 }, fields[0x95]);
        }

        /// <summary>
        /// Reads the string after the opening octet at i up to its zero, and leaves i past the
        /// zero. With no zero left, end is -1 and GetString throws.
        /// </summary>
        private static string InlineString(byte[] body, ref int i)
        {
            int end = Array.IndexOf(body, (byte)0, i + 1);
            string text = Encoding.UTF8.GetString(body, i + 1, end - i - 1);
            i = end + 1;
            return text;
        }

        /// <summary>
        /// Splits MMS header fields: a short value (one octet of 0x80 or more), a text-string up to
        /// its zero, or a value-length / long-integer with its length octet first.
        /// </summary>
        private static Dictionary<byte, byte[]> MmsFields(byte[] data)
        {
            var fields = new Dictionary<byte, byte[]>();
            for (int i = 0; i < data.Length;)
            {
                byte field = data[i++];
                // 0x1F and 0x20 to 0x7F take the text branch, which keeps the closing zero. A
                // length octet counts itself, so {2, 0x75, 0x30} is 3 octets.
                int length = data[i] >= 0x80 ? 1 : data[i] < 0x1F ? data[i] + 1 : Array.IndexOf(data, (byte)0, i) - i + 1;
                // A repeated field code keeps only its last value.
                fields[field] = data.Skip(i).Take(length).ToArray();
                i += length;
            }
            return fields;
        }
    }
}
