/*
 * Turns one raw SMPP PDU held in a byte array into a typed PDU object. ReadPDU wraps the bytes in
 * a BinaryBufferReader, and ReadHeader reads the four 32-bit header fields and stores where the
 * PDU's declared length ends. A switch on the command id then hands the same reader and header to
 * one Read method per command. Those methods read body fields in wire order through shared helpers
 * for SME addresses, user data and TLV lists. The TLV helper stops at the end position ReadHeader
 * stored in instance fields, so the header must be read first in each call. Static helpers split
 * raw short-message bytes into user data headers and body for callers without a PDU.
 */
using HeaderDecoding;
using Solsanex.SMPP.Headers;
using Solsanex.SMPP.PDU;
using Solsanex.SMPP.Parameters;
using Localization;
using Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// SMPP PDU deserializer class.
    /// </summary>
    public class SmppReader
    {
        /// <summary>
        /// Encoding source handed to PDUs, TLV collections and address reads. It is never null
        /// after construction because the constructor falls back to EncodingMapper.Default.
        /// </summary>
        private readonly EncodingMapper _mapper;
        /// <summary>
        /// Reader position where the current PDU's header began. ReadHeader sets it on each call,
        /// and it is used only to compute _bodyEnd.
        /// </summary>
        private int _pduStart;
        /// <summary>
        /// Absolute reader position one past the last byte covered by command_length;
        /// ReadTLVCollection reads until the position reaches it. Both position fields belong to
        /// the instance and are overwritten by every ReadHeader call.
        /// </summary>
        private int _bodyEnd;

        /// <summary>
        /// Constructs new instance of <see cref="SmppReader"/>.
        /// </summary>
        public SmppReader(EncodingMapper mapper = null)
        {
            // A null argument selects the shared default mapper, so later code can use _mapper
            // without null checks.
            _mapper = mapper ?? EncodingMapper.Default;
        }

        /// <summary>
        /// Deserializes PDU from the byte array.
        /// </summary>
        public SmppPDU ReadPDU(byte[] data)
        {
            // The reader is disposed once the chosen Read method returns, so every field must be
            // consumed inside the switch and none can be read lazily afterwards.
            using (var buff = new BinaryBufferReader(data))
            {
                var header  = ReadHeader(buff);

                // Each case reads only what follows the 16 header bytes. Commands without a body,
                // such as enquire_link or unbind, just wrap the header in the matching PDU type.
                switch (header.Command)
                {
                    // Bind
                    case CommandSet.BindTransmitter:
                    case CommandSet.BindReceiver:
                    case CommandSet.BindTransceiver:
                        return ReadBind(buff, header);
                    case CommandSet.BindTransmitterResp:
                    case CommandSet.BindReceiverResp:
                    case CommandSet.BindTransceiverResp:
                        return ReadBindResp(buff, header);

                    // Unbind
                    case CommandSet.Unbind:
                        return ReadUnBind(buff, header);
                    case CommandSet.UnbindResp:
                        return ReadUnBindResp(buff, header);

                    // Outbind
                    case CommandSet.Outbind:
                        return ReadOutBind(buff, header);

                    // EnquireLink
                    case CommandSet.EnquireLink:
                        return ReadEnquireLink(buff, header);
                    case CommandSet.EnquireLinkResp:
                        return ReadEnquireLinkResp(buff, header);

                    // Deliver
                    case CommandSet.DeliverSm:
                        return ReadDeliverSm(buff, header);
                    case CommandSet.DeliverSmResp:
                        return ReadDeliverSmResp(buff, header);

                    // Data
                    case CommandSet.DataSm:
                        return ReadDataSm(buff, header);
                    case CommandSet.DataSmResp:
                        return ReadDataSmResp(buff, header);

                    // Submit
                    case CommandSet.SubmitSm:
                        return ReadSubmitSm(buff, header);
                    case CommandSet.SubmitSmResp:
                        return ReadSubmitSmResp(buff, header);

                    // Replace
                    case CommandSet.ReplaceSm:
                        return ReadReplaceSm(buff, header);
                    case CommandSet.ReplaceSmResp:
                        return ReadReplaceSmResp(buff, header);

                    // SubmitMulti
                    case CommandSet.SubmitMulti:
                        return ReadSubmitMulti(buff, header);
                    case CommandSet.SubmitMultiResp:
                        return ReadSubmitMultiResp(buff, header);

                    // QuerySm
                    case CommandSet.QuerySm:
                        return ReadQuerySm(buff, header);
                    case CommandSet.QuerySmResp:
                        return ReadQuerySmResp(buff, header);

                    // CancelSm
                    case CommandSet.CancelSm:
                        return ReadCancelSm(buff, header);
                    case CommandSet.CancelSmResp:
                        return ReadCancelSmResp(buff, header);

                    // Alert
                    case CommandSet.AlertNotification:
                        return ReadAlert(buff, header);

                    // GenericNack
                    case CommandSet.GenericNack:
                        return ReadGenericNack(buff, header);
                    
                    // An unrecognised command id throws with status ESME_RINVCMDID, which a caller
                    // can place in a generic_nack.
                    default:
                        throw new SmppReaderException(
                            string.Format(Strings.UnexpectedPDUCommand, header.Command),
                            0, CommandStatus.ESME_RINVCMDID, null);
                }
            }
        }

        internal SmppHeader ReadHeader(BinaryBufferReader buff)
        {
            _pduStart = buff.Position;
            // command_length counts the header itself, so its smallest valid value is 16, one
            // 4-byte field each for length, id, status and sequence number.
            var commandLength = buff.ReadUInt32();

            // Lengths below 16 throw ESME_RINVCMDLEN before any further field is read.
            if (commandLength < 16) {
                throw new SmppReaderException(0, CommandStatus.ESME_RINVCMDLEN);
            }

            // Example: a PDU starting at position 0 with command_length 33 gives _bodyEnd 33, so
            // TLVs are read until position 33.
            _bodyEnd = _pduStart + (int)commandLength;

            // Both casts accept any 32-bit value without checking it; an unknown command id
            // reaches the default branch in ReadPDU.
            var commandId = (CommandSet)buff.ReadUInt32();
            var commandStatus = (CommandStatus)buff.ReadUInt32();
            var sequenceNumber = buff.ReadUInt32();

            var header = new SmppHeader(
                commandId,
                commandStatus,
                sequenceNumber);
            return header;
        }

        private EnquireLink ReadEnquireLink(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new EnquireLink(header);

            return pdu;
        }

        private EnquireLinkResp ReadEnquireLinkResp(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new EnquireLinkResp(header);

            return pdu;
        }

        /// <summary>
        /// All three bind commands share this layout: system_id, password, system_type, one
        /// interface_version byte, then the address range read as an SME address. Which bind kind
        /// it is stays in the header.
        /// </summary>
        private Bind ReadBind(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new Bind(header);
            // Mandatory
            pdu.SystemId = buff.ReadString();
            pdu.Password = buff.ReadString();
            pdu.SystemType = buff.ReadString();
            pdu.InterfaceVersion = buff.ReadByte();
            pdu.EsmeAddress = ReadSmeAddress(buff);

            return pdu;
        }

        /// <summary>
        /// Reads a TON byte, an NPI byte, then the address string decoded with the mapper's
        /// AddressEncoding. Other C strings in this class go through plain ReadString instead.
        /// </summary>
        private SmeAddress ReadSmeAddress(BinaryBufferReader buff)
        {
            var addr = new SmeAddress();
            addr.TON = (AddressTON)buff.ReadByte();
            addr.NPI = (AddressNPI)buff.ReadByte();
            addr.Address = buff.ReadEncodedString(_mapper.AddressEncoding);
            return addr;
        }

        /// <summary>
        /// Reads system_id, then any TLVs up to _bodyEnd, such as an interface version sent by the
        /// SMSC.
        /// </summary>
        private BindResp ReadBindResp(BinaryBufferReader buff, SmppHeader header)
        {
            var bindResp = new BindResp(header);
            // Mandatory
            bindResp.SystemId = buff.ReadString();

            // Optional
            bindResp.Parameters = ReadTLVCollection(buff);

            return bindResp;
        }

        private UnBind ReadUnBind(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new UnBind(header);
            return pdu;
        }

        private UnBindResp ReadUnBindResp(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new UnBindResp(header);
            return pdu;
        }

        /// <summary>
        /// Outbind carries only system_id and password, and no TLVs are read.
        /// </summary>
        private OutBind ReadOutBind(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new OutBind(header);
            pdu.SystemId = buff.ReadString();
            pdu.Password = buff.ReadString();
            return pdu;
        }

        /// <summary>
        /// Reads deliver_sm in wire order. Fields the PDU type does not keep are still read so the
        /// position stays aligned. TLVs come last, and for receipt message types the receipt is
        /// parsed after them.
        /// </summary>
        private DeliverSm ReadDeliverSm(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new DeliverSm(header);
            // The PDU gets the same mapper this reader uses for TLVs and receipt decoding.
            pdu.SetEncodingMapper(_mapper);
            pdu.ServiceType = buff.ReadString();
            pdu.SourceAddress = ReadSmeAddress(buff);
            pdu.DestinationAddress = ReadSmeAddress(buff);
            pdu.EsmClass = buff.ReadByte();
            pdu.ProtocolId = buff.ReadByte();
            pdu.PriorityFlag = buff.ReadByte();

            //scheduledDeliveryTime and validityPeriod are ignored
            buff.ReadString();
            // Both time strings are consumed only to move the position past them.
            buff.ReadString();

            pdu.RegisteredDelivery = buff.ReadByte();

            // replace_if_present is ignored
            buff.ReadByte();

            pdu.DataCoding = (DataCodings)buff.ReadByte();

            // sm_default_msg_id is ignored
            buff.ReadByte();

            // sm_length is a single byte, so short_message holds 0 to 255 bytes. With 0, the text
            // can only arrive in a message_payload TLV.
            int smLength = buff.ReadByte();
            // MessageFeature is taken from the PDU after EsmClass has been assigned. ReadUserData
            // treats UDHI and UDHIandReplyPath as meaning the first bytes are a user data header.
            pdu.UserData = this.ReadUserData(buff, smLength, pdu.MessageFeature);

            // TLVs must be read last because they run to _bodyEnd.
            pdu.Parameters = ReadTLVCollection(buff);

            // Only the three receipt message types are parsed into a Receipt. ReadReceipt runs
            // after Parameters is set because it may take text from message_payload and fill
            // fields from TLVs.
            switch (pdu.MessageType)
            {
                case MessageTypes.SMSCDeliveryReceipt:
                case MessageTypes.SMEDeliveryAcknowledgement:
                case MessageTypes.IntermediateDeliveryNotification:
                    pdu.Receipt = this.ReadReceipt(pdu);
                    break;
            }

            return pdu;
        }

        private DeliverSmResp ReadDeliverSmResp(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new DeliverSmResp(header);

            // Compares against the length of the whole buffer. For a header-only response this is
            // false, and Parameters is left unassigned.
            bool optionalExists = buff.Position < buff.Length;

            if (optionalExists)
            {
                // message_id is not used in deliver_sm_resp
                buff.ReadString();

                // These parameters are not considered as real optional ones and should be used according to specification
                pdu.Parameters = ReadTLVCollection(buff);
            }

            return pdu;
        }

        /// <summary>
        /// data_sm has no short_message field, so any message text arrives only among the TLVs read
        /// after data_coding.
        /// </summary>
        private DataSm ReadDataSm(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new DataSm(header);
            pdu.SetEncodingMapper(_mapper);
            pdu.ServiceType = buff.ReadString();

            pdu.SourceAddress = ReadSmeAddress(buff);
            pdu.DestinationAddress = ReadSmeAddress(buff);

            pdu.EsmClass = buff.ReadByte();
            pdu.RegisteredDelivery = buff.ReadByte();
            pdu.DataCoding = (DataCodings)buff.ReadByte();

            // These parameters are not considered as real optional ones and should be used according to specification
            pdu.Parameters = ReadTLVCollection(buff);

            return pdu;
        }

        private DataSmResp ReadDataSmResp(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new DataSmResp(header);

            // As in deliver_sm_resp, a header-only response skips message_id and TLVs.
            bool optionalExists = buff.Position < buff.Length;
            if (optionalExists)
            {
                pdu.MessageId = buff.ReadString();

                // These parameters are not considered as real optional ones and should be used according to specification
                pdu.Parameters = ReadTLVCollection(buff);
            }

            return pdu;
        }

        /// <summary>
        /// Same layout as deliver_sm, but here the scheduling, validity, replace and
        /// default-message fields are kept on the PDU.
        /// </summary>
        private SubmitSm ReadSubmitSm(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new SubmitSm(header);
            pdu.SetEncodingMapper(_mapper);
            pdu.ServiceType = buff.ReadString();
            pdu.SourceAddress = ReadSmeAddress(buff);
            pdu.DestinationAddress = ReadSmeAddress(buff);
            pdu.EsmClass = buff.ReadByte();
            pdu.ProtocolId = buff.ReadByte();
            pdu.PriorityFlag = buff.ReadByte();
            pdu.ScheduledDeliveryTime = buff.ReadString();
            pdu.ValidityPeriod = buff.ReadString();
            pdu.RegisteredDelivery = buff.ReadByte();
            pdu.ReplaceIfPresent = buff.ReadByte();
            pdu.DataCoding = (DataCodings)buff.ReadByte();
            pdu.DefaultMessageId = buff.ReadByte();

            byte smLength = buff.ReadByte();
            pdu.UserData = this.ReadUserData(buff, smLength, pdu.MessageFeature);

            // These parameters are not considered as real optional ones and should be used according to specification
            pdu.Parameters = ReadTLVCollection(buff);

            return pdu;
        }

        private SubmitSmResp ReadSubmitSmResp(BinaryBufferReader buff, SmppHeader header)
        {
            var submitSmResp = new SubmitSmResp(header);

            // Tests the length of the whole buffer rather than the position. A 16-byte,
            // header-only response returns without message_id; 17 bytes or more makes it read
            // message_id and then TLVs.
            bool optionalExists = buff.Length > 16;

            // Body is present only if PDU length is greater than 16
            if (optionalExists)
            {
                submitSmResp.MessageId = buff.ReadString();
                submitSmResp.Parameters = ReadTLVCollection(buff);
            }
            return submitSmResp;
        }

        /// <summary>
        /// replace_sm ends after its short message, so no TLV collection is read for it.
        /// </summary>
        private ReplaceSm ReadReplaceSm(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new ReplaceSm(header);
            pdu.SetEncodingMapper(_mapper);

            // Mandatory
            pdu.MessageId = buff.ReadString();
            pdu.SourceAddress = ReadSmeAddress(buff);
            pdu.ScheduledDeliveryTime = buff.ReadString();
            pdu.ValidityPeriod = buff.ReadString();
            pdu.RegisteredDelivery = buff.ReadByte();
            pdu.DefaultMessageId = buff.ReadByte();
            byte length = buff.ReadByte();
            // UserData should be read explicitly as it won't contain UDHI
            pdu.UserData = ReadUserData(buff, length, GSMSpecificFeatures.No);

            return pdu;
        }

        private ReplaceSmResp ReadReplaceSmResp(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new ReplaceSmResp(header);
            return pdu;
        }

        private SubmitMulti ReadSubmitMulti(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new SubmitMulti(header);
            pdu.SetEncodingMapper(_mapper);

            // Mandatory
            pdu.ServiceType = buff.ReadString();
            pdu.SourceAddress = ReadSmeAddress(buff);
            // Where submit_sm has one destination, submit_multi carries a counted list of SME
            // addresses and distribution list names.
            pdu.DestinationAddresses = ReadDestinationAddresses(buff);
            pdu.EsmClass = buff.ReadByte();
            pdu.ProtocolId = buff.ReadByte();
            pdu.PriorityFlag = buff.ReadByte();
            pdu.ScheduledDeliveryTime = buff.ReadString();

            pdu.ValidityPeriod = buff.ReadString();
            pdu.RegisteredDelivery = buff.ReadByte();
            pdu.ReplaceIfPresent = buff.ReadByte();
            pdu.DataCoding = (DataCodings)buff.ReadByte();
            pdu.DefaultMessageId = buff.ReadByte();
            byte length = buff.ReadByte();

            pdu.UserData = this.ReadUserData(buff, length, pdu.MessageFeature);

            // Optional
            pdu.Parameters = ReadTLVCollection(buff);

            return pdu;
        }

        /// <summary>
        /// A count byte is followed by that many entries, each starting with a destination flag
        /// byte.
        /// </summary>
        private IList<IAddress> ReadDestinationAddresses(BinaryBufferReader buff)
        {
            var result = new List<IAddress>();

            byte addressCount = buff.ReadByte();

            for (int i = 0; i < addressCount; i++)
            {
                byte destinationFlag = buff.ReadByte();

                // Flag 1 means an SME address (TON, NPI, address). Flag 2 means a distribution
                // list name decoded with AddressEncoding. Any other flag throws
                // NotSupportedException, and the entries read so far are discarded.
                if (destinationFlag == 1)
                {
                    result.Add(ReadSmeAddress(buff));
                }
                else if (destinationFlag == 2)
                {
                    result.Add(new DistributionList(buff.ReadEncodedString(_mapper.AddressEncoding)));
                }
                else
                {
                    throw new System.NotSupportedException("Unknown destination address type: " +  destinationFlag + StringTable.GetString(10586));
                }
            }
            return result;
        }

        private SubmitMultiResp ReadSubmitMultiResp(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new SubmitMultiResp(header);

            // Same whole-buffer check as submit_sm_resp: a 16-byte response carries no message_id,
            // failure list or TLVs.
            bool optionalExists = buff.Length > 16;
            
            // Body is present only if PDU length is greater than 16
            if (optionalExists)
            {
                pdu.MessageId = buff.ReadString();
                // The unsuccessful-delivery list sits between message_id and the TLVs, so this
                // order must match the wire.
                pdu.UnsuccessfulDeliveries = ReadUnsuccessfulDeliveries(buff);
                pdu.Parameters = ReadTLVCollection(buff);
            }

            return pdu;
        }

        /// <summary>
        /// https://docs.oracle.com/cd/E79461_01/doc.20/e34768/c07_optional_params.htm#SMPPP372
        /// </summary>
        private QuerySm ReadQuerySm(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new QuerySm(header);
            // Reads message_id then the source address, with no TLVs.
            pdu.MessageId = buff.ReadString();
            pdu.SourceAddress = ReadSmeAddress(buff);
            return pdu;
        }

        /// <summary>
        /// https://docs.oracle.com/cd/E79461_01/doc.20/e34768/c07_optional_params.htm#SMPPP373
        /// </summary>
        private QuerySmResp ReadQuerySmResp(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new QuerySmResp(header);

            // When a body is present, it reads message_id, final_date, a message_state byte and an
            // error_code byte, and no TLVs.
            bool optionalExists = buff.Position < buff.Length;
            if (optionalExists)
            {
                pdu.MessageId = buff.ReadString();
                pdu.FinalDateString = buff.ReadString();
                pdu.MessageState = (MessageState)buff.ReadByte();
                pdu.ErrorCode = buff.ReadByte();
            }

            return pdu;
        }

        private CancelSm ReadCancelSm(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new CancelSm(header);
            // cancel_sm has four mandatory fields in this order and no TLVs.
            pdu.ServiceType = buff.ReadString();
            pdu.MessageId = buff.ReadString();
            pdu.SourceAddress = ReadSmeAddress(buff);
            pdu.DestinationAddress = ReadSmeAddress(buff);
            return pdu;
        }

        private CancelSmResp ReadCancelSmResp(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new CancelSmResp(header);
            return pdu;
        }

        /// <summary>
        /// A count byte is followed by that many entries, each an SME address plus a 4-byte error
        /// status. A count of 0 returns an empty list.
        /// </summary>
        private List<UnsuccessfulDelivery> ReadUnsuccessfulDeliveries(BinaryBufferReader buff)
        {
            var result = new List<UnsuccessfulDelivery>();

            byte count = buff.ReadByte();

            for (int i = 0; i < count; i++)
            {
                var delivery = new UnsuccessfulDelivery();
                delivery.DestinationAddress = ReadSmeAddress(buff);
                // The status is read as a signed 32-bit value and cast through uint, the type
                // ReadHeader also reads command_status as.
                delivery.ErrorStatus = (CommandStatus)(uint)buff.ReadInt32();
                result.Add(delivery);
            }
            return result;
        }

        /// <summary>
        /// alert_notification carries the source address and the ESME address, both in SME address
        /// form, and no TLVs are read.
        /// </summary>
        private AlertNotification ReadAlert(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new AlertNotification(header);
            pdu.SourceAddress = ReadSmeAddress(buff);
            pdu.EsmeAddress = ReadSmeAddress(buff);

            return pdu;
        }

        private GenericNack ReadGenericNack(BinaryBufferReader buff, SmppHeader header)
        {
            var pdu = new GenericNack(header);
            return pdu;
        }

        #region IO helpers

        /// <summary>
        /// length comes from the sm_length byte. A length of 0 reads nothing and returns an empty
        /// UserData, which keeps the reader positioned at the next field.
        /// </summary>
        private UserData ReadUserData(
            BinaryBufferReader buffer, int length, GSMSpecificFeatures messageFeature)
        {
            if (length > 0)
            {
                byte[] shortMessage = buffer.ReadBytes(length);

                bool hasUdhi = false;
                // Both UDHI variants mean the short message begins with a user data header.
                if(messageFeature == GSMSpecificFeatures.UDHI || messageFeature == GSMSpecificFeatures.UDHIandReplyPath) 
                {
                    hasUdhi = true;
                }

                return ReadUserData(shortMessage, hasUdhi);
            }

            return new UserData();
        }
 
        /// <summary>
        /// Public so raw short-message bytes can be split without a PDU. Headers are parsed first
        /// and the rest of the array becomes ShortMessage. Example: 10 bytes whose header length
        /// byte is 5 leave the position at 6, so 4 bytes form the body.
        /// </summary>
        public static UserData ReadUserData(byte[] buffer, bool hasUDHI)
        {
            var data = new UserData();
            using (var buff = new BinaryBufferReader(buffer))
            {
                if (hasUDHI)
                {
                    data.Headers = ReadUserDataHeaders(buff);
                }

                // ShortMessage is assigned only when bytes remain after the header; otherwise it
                // keeps the value from the UserData constructor.
                int remaining = buffer.Length - buff.Position;

                if (remaining > 0)
                {
                    // Extract messageBodyWithoutHeader
                    byte[] result = buff.ReadBytes(remaining);
                    data.ShortMessage = result;
                }
            }
            return data;
        }

        /// <summary>
        /// Entry point for a byte array that starts with the UDH length byte; any bytes after the
        /// header are ignored.
        /// </summary>
        public static UserDataHeaderCollection ReadUserDataHeaders(byte[] buffer)
        {
            var result = new UserDataHeaderCollection();
            using (var buff = new BinaryBufferReader(buffer))
            {
                result = ReadUserDataHeaders(buff);
            }
            return result;
        }

        /// <summary>
        /// Reads the UDH length byte, then IEI, length and data triples until that many bytes have
        /// been read.
        /// </summary>
        private static UserDataHeaderCollection ReadUserDataHeaders(BinaryBufferReader reader)
        {
            UserDataHeaderCollection headers = new UserDataHeaderCollection();

            byte udhlength = reader.ReadByte();
            int mark = reader.Position;
            int consumed = 0;
            // The loop is bounded by the position where the header ends (mark plus udhlength). A
            // udhlength of 0 yields an empty collection.
            while (mark + udhlength > reader.Position)
            {
                byte iei = reader.ReadByte();
                byte len = reader.ReadByte();
                // consumed counts each element's two prefix bytes plus its data. Example: with
                // udhlength 5, an element of length 3 makes consumed 5 and the loop ends; length 4
                // makes it 6, which throws before the data is read.
                consumed += len + 2;

                if (consumed > udhlength)
                {
                    throw new System.InvalidOperationException("UDH length error");
                }
                var data = reader.ReadBytes(len);

                headers.Add(iei, data);
            }
            return headers;
        }

        /// <summary>
        /// The argument must be a byte array holding one element: IEI byte, length byte, then that
        /// many data bytes; the cast throws for any other type. HeaderFactory builds the typed
        /// header from IEI and data.
        /// </summary>
        internal static UserDataHeader ParseUserDataHeader(object headerBytes)
        {
            var reader = new BinaryBufferReader((byte[])headerBytes);
            UserDataHeader header = null;

            try
            {
                byte iei = reader.ReadByte();
                byte len = reader.ReadByte();
                var data = reader.ReadBytes(len);

                header = HeaderFactory.CreateHeader(iei, data);
            }
            finally
            {
                // The reader is disposed whether the reads and factory call succeed or throw.
                reader?.Dispose();
            }

            return header;
        }

        /// <summary>
        /// Builds a delivery receipt from the text in short_message or message_payload, decoded
        /// with the encoding mapped from data_coding. If the text gives no message id, TLVs supply
        /// state, id and error code.
        /// </summary>
        private Receipt ReadReceipt(DeliverSm pdu) {

            Receipt receipt = null;

            // Take receipt text from short_message parameter or else from message_payload parameter
            byte[] receiptData = pdu.UserData.ShortMessage;
            // ShortMessage is set only when body bytes remained after any UDH; when it is null,
            // the message_payload TLV value is used instead.
            if (receiptData == null)
            {
                receiptData = pdu.Parameters[OptionalTags.MessagePayload];
            }

            if (receiptData != null)
            {
                Encoding encoding = _mapper.GetMappedEncoding(pdu.DataCoding);

                receipt = Receipt.Create(receiptData, encoding, encoding);

                // If the first parse lacks the expected item key, the text is parsed again with
                // Encoding.ASCII as the first encoding and the mapped encoding as the second.
                if (!receipt.Items.ContainsKey(StringTable.GetString(9652)))
                {
                    receipt = Receipt.Create(receiptData, Encoding.ASCII, encoding);
                }
            }

            // Without any text, an empty receipt is created so the TLV step below can still fill
            // it.
            if (receipt == null) receipt = new Receipt();

            // Fill receipt from TLV parameters
            if (string.IsNullOrEmpty(receipt.MessageId))
            {
                // This TLV fill runs only when no message id was parsed from the text. The first
                // parameter of each type wins, and absent parameters leave the receipt fields
                // unchanged.
                MessageStateParameter messageStateParameter = pdu.Parameters.Of<MessageStateParameter>()
                    .FirstOrDefault();

                if (messageStateParameter != null)
                {
                    receipt.State = messageStateParameter.State;
                }

                ReceiptedMessageIdParameter receiptedMessageIdParameter = pdu.Parameters.Of<ReceiptedMessageIdParameter>()
                    .FirstOrDefault();

                if (receiptedMessageIdParameter != null)
                {
                    receipt.MessageId = receiptedMessageIdParameter.MessageId;
                }

                NetworkErrorCodeParameter networkErrorCodeParameter = pdu.Parameters.Of<NetworkErrorCodeParameter>()
                    .FirstOrDefault();

                if (networkErrorCodeParameter != null)
                {
                    receipt.ErrorCode = networkErrorCodeParameter.ErrorCode;
                }
            }
            
            return receipt;
        }

        /// <summary>
        /// Reads optional TLV parameters up to the end of the PDU.
        /// </summary>
        private TLVCollection ReadTLVCollection(BinaryBufferReader buffer)
        {
            // The collection gets the same mapper, so TLV values can be decoded with the
            // configured encodings.
            var result = new TLVCollection(_mapper);

            // Each TLV is a 2-byte tag, a 2-byte length and that many value bytes, so a tag with
            // length 4 consumes 8 bytes. When the mandatory fields end exactly at _bodyEnd, the
            // result is an empty collection.
            while (buffer.Position < _bodyEnd)
            {
                ushort tag = buffer.ReadUInt16();
                ushort length = buffer.ReadUInt16();
                byte[] value = buffer.ReadBytes(length);
                result.Add(TLVCollection.CreateTlv(tag, value));
            }
            return result;
        }

        #endregion
    }
}
