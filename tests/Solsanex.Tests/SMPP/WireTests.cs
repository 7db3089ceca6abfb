using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Headers;
using Solsanex.SMPP.Parameters;
using Solsanex.SMPP.PDU;
using Xunit;

namespace Solsanex.Tests.SMPP
{
    /// <summary>
    /// Round-trips each PDU through SmppWriter and SmppReader and checks the fields it carries.
    /// </summary>
    public class WireTests
    {
        private static readonly EncodingMapper Mapper = EncodingMapper.Default;

        // What the writer appends to an unsplit message in trial mode.
        private const string TrialSuffix = " [trial]";

        /// <summary>
        /// Writes the PDU, reads the bytes back, checks the exact type and the three header fields,
        /// and returns the copy that was read.
        /// </summary>
        private static T RoundTrip<T>(T pdu) where T : SmppPDU
        {
            var stream = new MemoryStream();
            new SmppWriter(stream).WritePDU(pdu);
            var read = new SmppReader().ReadPDU(stream.ToArray());
            Assert.IsType<T>(read);
            Assert.Equal(pdu.Header.Command, read.Header.Command);
            Assert.Equal(pdu.Header.Status, read.Header.Status);
            Assert.Equal(pdu.Header.Sequence, read.Header.Sequence);
            return (T)read;
        }

        /// <summary>
        /// A nonzero sequence, so the round trip shows the sequence is carried rather than left at
        /// its default.
        /// </summary>
        private static T Seq<T>(T pdu) where T : SmppPDU
        {
            pdu.Header.Sequence = 7;
            return pdu;
        }

        /// <summary>
        /// Both helpers use the default data coding's encoding, matching messages built with
        /// DataCodings.Default.
        /// </summary>
        private static byte[] Text(string text) => Mapper.GetMappedEncoding(DataCodings.Default).GetBytes(text);

        private static string Text(byte[] data) => Mapper.GetMappedEncoding(DataCodings.Default).GetString(data);

        [Fact]
        public void EachPduWrittenIsReadBackWithItsFields()
        {
            var bind = RoundTrip(Seq(new Bind(ConnectionMode.Transmitter) { SystemId = "esme", Password = "pw", SystemType = "t", EsmeAddress = new SmeAddress("+4411") }));
            Assert.Equal(CommandSet.BindTransmitter, bind.Header.Command);
            // InterfaceVersion was never set and reads back as 0x34. An address with a leading
            // plus reads back as international ISDN, with the plus kept.
            Assert.Equal(new object[] { "esme", "pw", "t", (byte)0x34, "+4411", AddressTON.International, AddressNPI.ISDN },
                new object[] { bind.SystemId, bind.Password, bind.SystemType, bind.InterfaceVersion, bind.EsmeAddress.Address, bind.EsmeAddress.TON, bind.EsmeAddress.NPI });
            Assert.Equal("smsc", RoundTrip(new BindResp(bind) { SystemId = "smsc" }).SystemId);
            RoundTrip(Seq(new UnBind()));
            RoundTrip(new UnBindResp(Seq(new UnBind())));
            var outBind = RoundTrip(Seq(new OutBind { SystemId = "s", Password = "p" }));
            Assert.Equal("s/p", outBind.SystemId + "/" + outBind.Password);
            RoundTrip(Seq(new EnquireLink()));
            RoundTrip(new EnquireLinkResp(Seq(new EnquireLink())));
            var nack = new GenericNack();
            // A generic_nack carries only its status, and RoundTrip checks that the status
            // survives.
            nack.Header.Status = CommandStatus.ESME_RINVCMDLEN;
            RoundTrip(nack);

            // submit_sm: in trial mode (no licence) the suffix is appended to an unsplit message.
            var submit = RoundTrip(Seq(new SubmitSm
            {
                ServiceType = "CMT", SourceAddress = new SmeAddress("Sender"), DestinationAddress = new SmeAddress("447700900123"),
                ProtocolId = 1, PriorityFlag = 2, ScheduledDeliveryTime = "240101000000000+", ValidityPeriod = "000001000000000R",
                RegisteredDelivery = 1, ReplaceIfPresent = 1, DataCoding = DataCodings.Default, DefaultMessageId = 3,
                UserData = new UserData { ShortMessage = Text("Hello") }
            }));
            // A text sender reads back with an alphanumeric TON, and RegisteredDelivery 1 reads
            // back as SuccessOrFailure.
            Assert.Equal(new object[] { "CMT", "Sender", AddressTON.Alphanumeric, "447700900123", (byte)1, (byte)2, "240101000000000+", "000001000000000R", SMSCDeliveryReceipt.SuccessOrFailure, (byte)1, (byte)3 },
                new object[] { submit.ServiceType, submit.SourceAddress.Address, submit.SourceAddress.TON, submit.DestinationAddress.Address, submit.ProtocolId, submit.PriorityFlag, submit.ScheduledDeliveryTime, submit.ValidityPeriod, submit.SMSCReceipt, submit.ReplaceIfPresent, submit.DefaultMessageId });
            Assert.Equal("Hello" + TrialSuffix, Text(submit.UserData.ShortMessage));
            Assert.Equal("id-1", RoundTrip(new SubmitSmResp(submit) { MessageId = "id-1" }).MessageId);

            // UCS2 text is big-endian UTF-16.
            var multi = new SubmitMulti { SourceAddress = new SmeAddress("1234"), DataCoding = DataCodings.UCS2, UserData = new UserData { ShortMessage = Encoding.BigEndianUnicode.GetBytes("Ω") } };
            multi.DestinationAddresses.Add(new SmeAddress("447700900123"));
            multi.DestinationAddresses.Add(new DistributionList("friends"));
            multi = RoundTrip(Seq(multi));
            Assert.Equal(new[] { "447700900123", "friends" }, multi.DestinationAddresses.Select(a => a.Address));
            // A distribution list keeps its own type through the round trip, not just its name.
            Assert.IsType<DistributionList>(multi.DestinationAddresses[1]);
            // StartsWith, since the trial suffix may follow.
            Assert.StartsWith("Ω", Encoding.BigEndianUnicode.GetString(multi.UserData.ShortMessage));
            var multiResp = new SubmitMultiResp(multi) { MessageId = "m" };
            multiResp.UnsuccessfulDeliveries.Add(new UnsuccessfulDelivery { DestinationAddress = new SmeAddress("447700900123"), ErrorStatus = CommandStatus.ESME_RINVDSTADR });
            multiResp = RoundTrip(multiResp);
            Assert.Equal("m", multiResp.MessageId);
            // Each failed destination carries its own error status.
            Assert.Equal(CommandStatus.ESME_RINVDSTADR, multiResp.UnsuccessfulDeliveries.Single().ErrorStatus);

            var deliver = RoundTrip(Seq(new DeliverSm { SourceAddress = new SmeAddress("447700900123"), DestinationAddress = new SmeAddress("1234"), UserData = new UserData { ShortMessage = Text("Hi") } }));
            // Without a receipt, the message type stays Default and Receipt reads back as null.
            Assert.Equal(new object[] { "447700900123", "1234", MessageTypes.Default, "Hi" + TrialSuffix, null },
                new object[] { deliver.SourceAddress.Address, deliver.DestinationAddress.Address, deliver.MessageType, Text(deliver.UserData.ShortMessage), deliver.Receipt });
            RoundTrip(new DeliverSmResp(deliver));

            var data = new DataSm { ServiceType = "WAP", SourceAddress = new SmeAddress("1"), DestinationAddress = new SmeAddress("2"), RegisteredDelivery = 1, DataCoding = DataCodings.OctetUnspecified };
            // The payload travels in a TLV with no short message, and the octet coding keeps it as
            // raw bytes.
            data.Parameters.Add(OptionalTags.MessagePayload, new byte[] { 1, 2, 3 });
            data = RoundTrip(Seq(data));
            Assert.Equal(new byte[] { 1, 2, 3 }, data.Parameters[OptionalTags.MessagePayload]);
            Assert.Equal(DataCodings.OctetUnspecified, data.DataCoding);
            Assert.Equal("d", RoundTrip(new DataSmResp(data) { MessageId = "d" }).MessageId);

            var query = RoundTrip(Seq(new QuerySm { MessageId = "q1", SourceAddress = new SmeAddress("1234") }));
            Assert.Equal("q1/1234", query.MessageId + "/" + query.SourceAddress.Address);
            var queryResp = RoundTrip(new QuerySmResp(query) { MessageId = "q1", FinalDateString = "240101000000000+", MessageState = MessageState.Delivered, ErrorCode = 5 });
            Assert.Equal(new object[] { "q1", "240101000000000+", MessageState.Delivered, (byte)5 }, new object[] { queryResp.MessageId, queryResp.FinalDateString, queryResp.MessageState, queryResp.ErrorCode });

            var cancel = RoundTrip(Seq(new CancelSm { ServiceType = "CMT", MessageId = "c1", SourceAddress = new SmeAddress("1234"), DestinationAddress = new SmeAddress("5678") }));
            Assert.Equal("CMT/c1/1234/5678", string.Join("/", cancel.ServiceType, cancel.MessageId, cancel.SourceAddress.Address, cancel.DestinationAddress.Address));
            RoundTrip(new CancelSmResp(cancel));

            var replace = RoundTrip(Seq(new ReplaceSm { MessageId = "r1", SourceAddress = new SmeAddress("1234"), RegisteredDelivery = 1, UserData = new UserData { ShortMessage = Text("New") } }));
            Assert.Equal("r1/1234/New", string.Join("/", replace.MessageId, replace.SourceAddress.Address, Text(replace.UserData.ShortMessage)));
            RoundTrip(new ReplaceSmResp(replace));

            var alert = RoundTrip(Seq(new AlertNotification { SourceAddress = new SmeAddress("447700900123"), EsmeAddress = new SmeAddress("1234") }));
            Assert.Equal("447700900123/1234", alert.SourceAddress.Address + "/" + alert.EsmeAddress.Address);
        }

        [Fact]
        public void ReceiptIsWrittenAsAppendixBTextWithItsTlvsAndReadBack()
        {
            // The receipt text carries minutes only, so the dates have no seconds and still
            // compare equal after reading.
            var receipt = new Receipt { MessageId = "abc123", SubmittedCount = 1, DeliveredCount = 1, SubmitDate = new DateTime(2024, 1, 2, 3, 4, 0), DoneDate = new DateTime(2024, 1, 2, 3, 5, 0), State = MessageState.Delivered, ErrorCode = "0", Text = "Hello" };
            var deliver = RoundTrip(Seq(new DeliverSm { SourceAddress = new SmeAddress("447700900123"), Receipt = receipt }));

            Assert.Equal(MessageTypes.SMSCDeliveryReceipt, deliver.MessageType);
            // Counts are padded to three digits, and dates are written as year, month, day, hour
            // and minute with two digits each: 1 gives 001, 2 Jan 2024 03:04 gives 2401020304.
            Assert.StartsWith("id:abc123 sub:001 dlvrd:001 submit date:2401020304 done date:2401020305 stat:DELIVRD err:0 text:Hello", Text(deliver.UserData.ShortMessage));
            var read = deliver.Receipt;
            Assert.Equal(new object[] { "abc123", 1, 1, receipt.SubmitDate, receipt.DoneDate, MessageState.Delivered, "0" },
                new object[] { read.MessageId, read.SubmittedCount, read.DeliveredCount, read.SubmitDate, read.DoneDate, read.State, read.ErrorCode });

            // S6: the receipt TLVs are read into their registered types.
            Assert.Equal("abc123", deliver.Parameters.Of<ReceiptedMessageIdParameter>().Single().MessageId);
            Assert.Equal(MessageState.Delivered, deliver.Parameters.Of<MessageStateParameter>().Single().State);
            var error = deliver.Parameters.Of<NetworkErrorCodeParameter>().Single();
            // The receipt's error code is carried into the network error TLV.
            Assert.Equal(new object[] { (byte)3, "0" }, new object[] { error.NetworkType, error.ErrorCode });

            // User data headers given with a receipt are dropped together with their UDHI bit.
            var withHeaders = RoundTrip(Seq(new DeliverSm { Receipt = receipt, UserData = new UserData { Headers = new UserDataHeaderCollection { new ConcatenatedShortMessages8bit(1, 2, 1) } } }));
            Assert.Equal(GSMSpecificFeatures.No, withHeaders.MessageFeature);
            Assert.StartsWith("id:abc123 sub:001", Text(withHeaders.UserData.ShortMessage));
        }

        [Fact]
        public void TlvsOfKnownTagsAreTypedAndAnUnknownTagIsKeptAsRawBytes()
        {
            var data = new DataSm();
            data.Parameters.Add(new SARReferenceNumberParamter(0x0102));
            data.Parameters.Add(OptionalTags.SARTotalSegments, (byte)3);
            data.Parameters.Add(OptionalTags.SARSequenceNumber, (byte)2);
            // Tag 0x1401 has no registered type here, so it is kept as a plain TLV.
            data.Parameters.Add(0x1401, new byte[] { 9, 8 });
            data.Parameters.Add(OptionalTags.MessageState, (byte)MessageState.Rejected);

            data = RoundTrip(Seq(data));

            // TLVs with known tags come back as their registered classes and are reached with
            // Of<T>.
            Assert.Equal(0x0102, data.Parameters.Of<SARReferenceNumberParamter>().Single().ReferenceNumber);
            // Concatenation is built from the three SAR TLVs, with the reference in four hex
            // digits.
            Assert.Equal("ref.0102 total.3 seq.2", data.Concatenation.ToString());
            Assert.Equal(MessageState.Rejected, data.Parameters.Of<MessageStateParameter>().Single().State);
            var unknown = data.Parameters[(ushort)0x1401];
            // The exact type is checked: a plain TLV, not a subclass.
            Assert.Equal(typeof(TLV), unknown.GetType());
            Assert.Equal(new byte[] { 9, 8 }, unknown.Value);

            // A PDU's own collection takes text with a data coding, and a null set by tag clears the field.
            var edited = new DataSm();
            // Setting null for an absent tag adds nothing.
            edited.Parameters[OptionalTags.MessagePayload] = null;
            edited.Parameters.Add(OptionalTags.ReceiptedMessageId, "r1", DataCodings.Default);
            Assert.Equal("r1", edited.Parameters.Of<ReceiptedMessageIdParameter>().Single().MessageId);
            edited.Parameters[OptionalTags.ReceiptedMessageId] = null;
            // Setting null by tag removes the TLV, which leaves the collection empty.
            Assert.Empty(edited.Parameters);
        }

        [Fact]
        public void UserDataHeadersAreCodedAndParsedAndMarkAConcatenatedMessage()
        {
            var headers = new UserDataHeaderCollection { new ConcatenatedShortMessages8bit(0x42, 3, 1), new ApplicationPortAddressingScheme16bit(0x0B84, 0x23F0) };
            byte[] bytes = headers;
            // The first byte is the header length. 11 counts two elements of 5 and 6 bytes, each
            // made of an id, a length and its data.
            Assert.Equal(new byte[] { 11, 0, 3, 0x42, 3, 1, 5, 4, 0x0B, 0x84, 0x23, 0xF0 }, bytes);

            // Nine bytes: a six-byte 16-bit concatenation element and a three-byte single-shift
            // element.
            UserDataHeaderCollection parsed = new byte[] { 9, 8, 4, 0x01, 0x02, 2, 1, 0x24, 1, 1 };
            var concat16 = parsed.Of<ConcatenatedShortMessage16bit>().Single();
            Assert.Equal(new object[] { (ushort)0x0102, (byte)2, (byte)1 }, new object[] { concat16.ReferenceNumber, concat16.Total, concat16.SequenceNumber });
            Assert.Equal(NationalLanguage.Turkish, parsed.Of<NationalLanguageSingleShift>().Single().Language);

            // A segment with a concatenation header: UDHI set, header read back, no trial suffix on a split message.
            var submit = new SubmitSm { UserData = new UserData { Headers = headers, ShortMessage = Text("Part") } };
            submit = RoundTrip(Seq(submit));
            // A user data header makes the writer set UDHI.
            Assert.Equal(GSMSpecificFeatures.UDHI, submit.MessageFeature);
            Assert.Equal(0x0B84, submit.UserData.Headers.Of<ApplicationPortAddressingScheme16bit>().Single().DestinationPort);
            // Concatenation also comes from a user data header, not only from SAR TLVs.
            Assert.Equal("ref.0042 total.3 seq.1", submit.Concatenation.ToString());
            Assert.Equal("Part", Text(submit.UserData.ShortMessage));
        }

        [Fact]
        public void RelativeTimeEndingOnAnEarlierDayOfTheSameMonthBorrowsAYear()
        {
            // 360 days from 15 Jan 2025 end on 10 Jan 2026: 11 months and 26 days.
            Assert.Equal("001126000000000R", SmppTime.Format(TimeSpan.FromDays(360), new DateTime(2025, 1, 15)));
        }

        [Fact]
        public void ShortMalformedOrUnknownPdusAreRefusedWithTheirStatus()
        {
            var reader = new SmppReader();

            // command_length below the 16-byte header
            var shortPdu = Assert.Throws<SmppReaderException>(() => reader.ReadPDU(new byte[] { 0, 0, 0, 8, 0, 0, 0, 4 }));
            Assert.Equal(CommandStatus.ESME_RINVCMDLEN, shortPdu.Status);

            // unknown command_id
            var unknown = Assert.Throws<SmppReaderException>(() => reader.ReadPDU(new byte[] { 0, 0, 0, 16, 0, 0, 0, 0x55, 0, 0, 0, 0, 0, 0, 0, 1 }));
            Assert.Equal(CommandStatus.ESME_RINVCMDID, unknown.Status);

            // a user data header whose element runs past the header length
            Assert.Throws<InvalidOperationException>(() => SmppReader.ReadUserDataHeaders(new byte[] { 3, 0, 3, 1, 2, 3 }));
        }
    }
}
