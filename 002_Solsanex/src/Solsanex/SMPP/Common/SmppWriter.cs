/*
 * Serializes SMPP protocol data units into byte arrays and hands each finished array to a send
 * action fixed at construction, which either writes to a stream or calls a supplied callback.
 * Every public Write method builds its bytes in a fresh PduWriter: first the 16-byte header with a
 * zero length, then the body fields in protocol order, then optional TLVs. The send action then
 * overwrites the first four bytes with the real total length before sending, so the header must
 * always be the first thing written. The writers for deliver_sm, submit_sm and submit_multi also
 * change the PDU object passed in (esm_class bits, user data, TLVs) before serializing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solsanex.SMPP.Buffers;
using Solsanex.SMPP.Checks;
using Solsanex.SMPP.Headers;
using Solsanex.SMPP.PDU;
using Solsanex.SMPP.Parameters;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Writes one PDU per call; it keeps only the encoding mapper and send action, and each call
    /// uses its own buffer.
    /// </summary>
    public class SmppWriter : IDisposable
    {
        /// <summary>
        /// Supplies the address encoding, the encodings for each data_coding value, and the suffix
        /// bytes for unlicensed use.
        /// </summary>
        readonly EncodingMapper _mapper;
        /// <summary>
        /// Takes a complete PDU whose first four bytes are still zero and sends it after filling in
        /// command_length.
        /// </summary>
        readonly Action<byte[]> _sendData;

        public SmppWriter(Stream stream, EncodingMapper mapper = null)
        {
            // Sets command_length to the whole buffer length, header included, so a header-only
            // PDU such as enquire_link is sent with length 16. The stream is flushed after each
            // PDU.
            _sendData = buffer =>
            {
                PduWriter.PutUInt32((uint)buffer.Length, buffer, 0);
                stream.Write(buffer, 0, buffer.Length);
                stream.Flush();
            };

            _mapper = mapper ?? EncodingMapper.Default;
        }
        
        /// <summary>
        /// Same length patching as the stream constructor, but the finished bytes go to the
        /// callback instead of to a stream.
        /// </summary>
        internal SmppWriter(Action<byte[]> sendData, EncodingMapper mapper = null)
        {
            _mapper = mapper ?? EncodingMapper.Default;
            
            _sendData = data =>
            {
                PduWriter.PutUInt32((uint)data.Length, data, 0);
                sendData(data);
            };
        }

        /// <summary>
        /// Does nothing: the writer never disposes the stream or callback it was given.
        /// </summary>
        public void Dispose() {}

        #region Write PDU Methods
        /// <summary>
        /// Chooses the overload from the command id in the header, not from the runtime type. The
        /// three bind and three bind_resp variants each share one overload. Any command not listed
        /// here throws ArgumentOutOfRangeException.
        /// </summary>
        public void WritePDU(SmppPDU pdu)
        {
            switch (pdu.Header.Command)
            {
                case CommandSet.BindReceiver:
                case CommandSet.BindTransmitter:
                case CommandSet.BindTransceiver:        Write(pdu as Bind); break;
                case CommandSet.BindReceiverResp:
                case CommandSet.BindTransmitterResp:
                case CommandSet.BindTransceiverResp:    Write(pdu as BindResp); break;
                case CommandSet.Unbind:                 Write(pdu as UnBind); break;
                case CommandSet.UnbindResp:             Write(pdu as UnBindResp); break;
                case CommandSet.DataSm:                 Write(pdu as DataSm); break;
                case CommandSet.DataSmResp:             Write(pdu as DataSmResp); break;
                case CommandSet.DeliverSm:              Write(pdu as DeliverSm); break;
                case CommandSet.DeliverSmResp:          Write(pdu as DeliverSmResp); break;
                case CommandSet.QuerySm:                Write(pdu as QuerySm); break;
                case CommandSet.QuerySmResp:            Write(pdu as QuerySmResp); break;
                case CommandSet.SubmitSm:               Write(pdu as SubmitSm); break;
                case CommandSet.SubmitSmResp:           Write(pdu as SubmitSmResp); break;
                case CommandSet.SubmitMulti:            Write(pdu as SubmitMulti); break;
                case CommandSet.SubmitMultiResp:        Write(pdu as SubmitMultiResp); break;
                case CommandSet.CancelSm:               Write(pdu as CancelSm); break;
                case CommandSet.CancelSmResp:           Write(pdu as CancelSmResp); break;
                case CommandSet.ReplaceSm:              Write(pdu as ReplaceSm); break;
                case CommandSet.ReplaceSmResp:          Write(pdu as ReplaceSmResp); break;
                case CommandSet.AlertNotification:      Write(pdu as AlertNotification); break;
                case CommandSet.Outbind:                Write(pdu as OutBind); break;
                case CommandSet.EnquireLink:            Write(pdu as EnquireLink); break;
                case CommandSet.EnquireLinkResp:        Write(pdu as EnquireLinkResp); break;
                case CommandSet.GenericNack:            Write(pdu as GenericNack); break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// bind body: system_id, password and system_type as ASCII, then interface_version as a
        /// single byte, then the ESME address range as TON, NPI and address.
        /// </summary>
        public void Write(Bind pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);

                writer.WriteAscii(pdu.SystemId);
                writer.WriteAscii(pdu.Password);
                writer.WriteAscii(pdu.SystemType);
                writer.WriteByte(pdu.InterfaceVersion);
                Write(writer, pdu.EsmeAddress);

                _sendData(writer.ToByteArray());
            }
        }

        /// <summary>
        /// A null address is written as a newly constructed SmeAddress, so the TON, NPI and address
        /// fields are always present. TON and NPI take one byte each; the address text uses the
        /// mapper's address encoding.
        /// </summary>
        void Write(PduWriter writer, SmeAddress address)
        {
            if (address == null) address = new SmeAddress();
            
            writer.WriteByte((byte)address.TON);
            writer.WriteByte((byte)address.NPI);
            writer.WriteString(address.Address, _mapper.AddressEncoding);
        }
        
        /// <summary>
        /// bind_resp body: system_id, then any TLVs. With no TLVs the body ends after system_id.
        /// </summary>
        public void Write(BindResp pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                writer.WriteAscii(pdu.SystemId);
                Write(writer, pdu.Parameters);

                _sendData(writer.ToByteArray());
            }
        }

        /// <summary>
        /// unbind has no body, so only the 16-byte header is sent.
        /// </summary>
        public void Write(UnBind pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                _sendData(writer.ToByteArray());
            }
        }

        public void Write(UnBindResp pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                
                _sendData(writer.ToByteArray());
            }
        }

        /// <summary>
        /// outbind body: system_id and password only.
        /// </summary>
        public void Write(OutBind pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);

                writer.WriteAscii(pdu.SystemId);
                writer.WriteAscii(pdu.Password);

                _sendData(writer.ToByteArray());
            }
        }

        /// <summary>
        /// enquire_link and its response are header-only PDUs.
        /// </summary>
        public void Write(EnquireLink pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                
                _sendData(writer.ToByteArray());
            }
        }

        public void Write(EnquireLinkResp pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                
                _sendData(writer.ToByteArray());
            }
        }
        
        /// <summary>
        /// Changes the PDU passed in. esm_class is set before any field is written, because it is
        /// written near the start. The receipt text, receipt TLVs and the suffix are added after
        /// the fixed fields but before the user data and TLVs that carry them.
        /// </summary>
        public void Write(DeliverSm pdu)
        {
            using (var writer = new PduWriter())
            {
                // UDHI (0x40) is set only when the user data has at least one header. It is never
                // cleared here, so a bit already set by the caller stays set.
                bool containsHeaders = pdu.UserData != null && pdu.UserData.Headers != null && pdu.UserData.Headers.Count > 0;

                if (containsHeaders)
                {
                    pdu.EsmClass |= 0x40;
                }

                // The 0x04 bit in esm_class marks this deliver_sm as a delivery receipt. The receipt
                // text replaces any user data headers below, so the UDHI bit is cleared with them.
                if (pdu.Receipt != null)
                {
                    // Example: an esm_class of 0x40 becomes (0x40 | 0x04) & ~0x40 = 0x04.
                    pdu.EsmClass = (byte)((pdu.EsmClass | 0x04) & ~0x40);
                }

                Write(writer, pdu.Header);
                writer.WriteAscii(pdu.ServiceType);
                Write(writer, pdu.SourceAddress);
                Write(writer, pdu.DestinationAddress);
                writer.WriteByte(pdu.EsmClass);
                writer.WriteByte(pdu.ProtocolId);
                writer.WriteByte(pdu.PriorityFlag);
                // deliver_sm always sends empty schedule_delivery_time and validity_period fields,
                // each written through the same 17-wide fixed-string writer as submit_sm.
                writer.WriteFixedString("", 17);
                writer.WriteFixedString("", 17);
                writer.WriteByte(pdu.RegisteredDelivery);
                // replace_if_present_flag is written as zero.
                writer.WriteByte(0);
                writer.WriteByte((byte)pdu.DataCoding);
                // sm_default_msg_id is written as zero.
                writer.WriteByte(0);
                
                // The receipt text replaces the message body, and any user data headers are
                // discarded; their UDHI bit was cleared above.
                if (pdu.Receipt != null)
                {
                    if (pdu.UserData == null)
                    {
                        // When there is no user data, a new UserData is created to hold the
                        // receipt text.
                        pdu.UserData = new UserData();
                    }
                    else
                    {
                        // Existing headers are replaced with an empty collection, so the receipt
                        // text is sent without UDH bytes.
                        pdu.UserData.Headers = new UserDataHeaderCollection();
                    }

                    // The receipt text is encoded with the encoding mapped from this PDU's
                    // data_coding, so the message bytes and their declared coding match.
                    pdu.UserData.ShortMessage = pdu.Receipt.GetBytes(_mapper.GetMappedEncoding(pdu.DataCoding));

                    // The receipt TLVs are added only when missing, so values the caller already
                    // supplied are kept. Each check runs the Exists predicate over the whole
                    // parameter list.
                    if (!pdu.Parameters.Exists(p => p.TagValue == OptionalTags.ReceiptedMessageId))
                    {
                        pdu.Parameters.Add(new ReceiptedMessageIdParameter(pdu.Receipt.MessageId));
                    }

                    if (!pdu.Parameters.Exists(p => p.TagValue == OptionalTags.MessageState))
                    {
                        pdu.Parameters.Add(new MessageStateParameter(pdu.Receipt.State));
                    }
                    
                    if (!pdu.Parameters.Exists(p => p.TagValue == OptionalTags.NetworkErrorCode))
                    {
                        // The network error code is added in its GSM form, built from the
                        // receipt's error code.
                        pdu.Parameters.Add(NetworkErrorCodeParameter.GSM(pdu.Receipt.ErrorCode));
                    }
                }

                // Runs after the receipt text is set, so the suffix can be added to a receipt as
                // well.
                if (!LicenseChecker.HasLicense())
                {
                    AppendUnlicensedSuffix(pdu);
                }

                // The user data is written as sm_length followed by the message bytes, and the
                // TLVs come after it.
                Write(writer, pdu.UserData);
                Write(writer, pdu.Parameters);

                _sendData(writer.ToByteArray());
            }
        }

        public void Write(DeliverSmResp pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);

                writer.WriteByte(0);
                Write(writer, pdu.Parameters);

                _sendData(writer.ToByteArray());
            }
        }

        /// <summary>
        /// submit_sm body in protocol order. As with deliver_sm, the UDHI bit and the suffix change
        /// the PDU object itself, so sending the same object twice can add the suffix twice.
        /// </summary>
        public void Write(SubmitSm pdu)
        {
            using (var writer = new PduWriter())
            {
                bool containsHeaders = pdu.UserData != null && pdu.UserData.Headers != null && pdu.UserData.Headers.Count > 0;

                if (containsHeaders)
                {
                    pdu.EsmClass |= 0x40;
                }

                Write(writer, pdu.Header);
                writer.WriteAscii(pdu.ServiceType);
                Write(writer, pdu.SourceAddress);
                Write(writer, pdu.DestinationAddress);

                writer.WriteByte(pdu.EsmClass);
                writer.WriteByte(pdu.ProtocolId);
                writer.WriteByte(pdu.PriorityFlag);
                // Schedule and validity strings go through a writer fixed at 17, matching the
                // width of the SMPP absolute time format.
                writer.WriteFixedString(pdu.ScheduledDeliveryTime, 17);
                writer.WriteFixedString(pdu.ValidityPeriod, 17);
                writer.WriteByte(pdu.RegisteredDelivery);
                writer.WriteByte(pdu.ReplaceIfPresent);
                writer.WriteByte((byte) pdu.DataCoding);
                writer.WriteByte(pdu.DefaultMessageId);

                if (!LicenseChecker.HasLicense())
                {
                    AppendUnlicensedSuffix(pdu);
                }

                Write(writer, pdu.UserData);
                Write(writer, pdu.Parameters);
                
                _sendData(writer.ToByteArray());
            }
        }

        /// <summary>
        /// Does nothing for a concatenated message. Otherwise it takes the short message, or the
        /// message_payload TLV when the short message is null. The suffix is appended only to a
        /// non-empty message shorter than 140 minus the suffix length. Example: with a 10-byte
        /// suffix, a 129-byte message becomes 139 bytes, but a 130-byte message is left as it is.
        /// </summary>
        private void AppendUnlicensedSuffix(DeliverSm pdu)
        {
            // The suffix bytes depend on data_coding, so they are encoded the same way as the
            // message.
            byte[] suffix = _mapper.GetBytes(pdu.DataCoding);

            if (pdu.Concatenation != null) return;

            byte[] message = null;
            if (pdu.UserData != null) message = pdu.UserData.ShortMessage;
            if (message == null && pdu.Parameters != null) message = pdu.Parameters[OptionalTags.MessagePayload];

            byte[] result = message;
            if (message != null && message.Length != 0 && message.Length < 140 - suffix.Length)
            {
                result = new byte[message.Length + suffix.Length];
                Array.Copy(message, result, message.Length);
                Array.Copy(suffix, 0, result, message.Length, suffix.Length);
            }

            // When a message_payload TLV exists, the result is stored there; otherwise it goes
            // into the short message. If neither existed, result is null and nothing is stored,
            // because the UserData branch is reached only when UserData is not null.
            if (pdu.Parameters != null && pdu.Parameters[OptionalTags.MessagePayload] != null)
            {
                pdu.Parameters[OptionalTags.MessagePayload] = result;
            }
            else if (pdu.UserData != null)
            {
                pdu.UserData.ShortMessage = result;
            }
        }

        /// <summary>
        /// Same logic as the deliver_sm overload, applied to submit_sm.
        /// </summary>
        private void AppendUnlicensedSuffix(SubmitSm pdu)
        {
            byte[] suffix = _mapper.GetBytes(pdu.DataCoding);

            if (pdu.Concatenation != null) return;

            byte[] message = null;
            if (pdu.UserData != null) message = pdu.UserData.ShortMessage;
            if (message == null && pdu.Parameters != null) message = pdu.Parameters[OptionalTags.MessagePayload];

            byte[] result = message;
            if (message != null && message.Length != 0 && message.Length < 140 - suffix.Length)
            {
                result = new byte[message.Length + suffix.Length];
                Array.Copy(message, result, message.Length);
                Array.Copy(suffix, 0, result, message.Length, suffix.Length);
            }

            if (pdu.Parameters != null && pdu.Parameters[OptionalTags.MessagePayload] != null)
            {
                pdu.Parameters[OptionalTags.MessagePayload] = result;
            }
            else if (pdu.UserData != null)
            {
                pdu.UserData.ShortMessage = result;
            }
        }

        /// <summary>
        /// Unlike the single-message overloads, this reads the short message first and uses the
        /// message_payload TLV only when the short message is missing, empty or too long to fit the
        /// suffix under 140 bytes. The payload has no length limit, so it is extended by the full
        /// suffix length.
        /// </summary>
        private void AppendUnlicensedSuffix(SubmitMulti pdu)
        {
            byte[] suffix = _mapper.GetBytes(pdu.DataCoding);

            if (pdu.Concatenation != null) return;

            byte[] message = pdu.UserData.ShortMessage;
            if (message != null && message.Length != 0 && message.Length < 140 - suffix.Length)
            {
                var result = new byte[message.Length + suffix.Length];
                Array.Copy(message, result, message.Length);
                Array.Copy(suffix, 0, result, message.Length, suffix.Length);
                pdu.UserData.ShortMessage = result;
            }
            else if (pdu.Parameters != null)
            {
                byte[] payload = pdu.Parameters[OptionalTags.MessagePayload];
                if (payload == null) return;

                var result = new byte[payload.Length + suffix.Length];
                Array.Copy(payload, result, payload.Length);
                Array.Copy(suffix, 0, result, payload.Length, suffix.Length);
                pdu.Parameters[OptionalTags.MessagePayload] = result;
            }
        }

        /// <summary>
        /// Writes each TLV as a two-byte tag, a two-byte length and the value bytes. TLVs with zero
        /// length are skipped entirely, so a tag with an empty value never reaches the wire. A null
        /// or empty collection adds no bytes.
        /// </summary>
        private void Write(PduWriter writer, TLVCollection parameters)
        {
            if (parameters == null || parameters.Count == 0) return;

            foreach (TLV p in parameters)
            {
                if (p.Length > 0)
                {
                    writer.WriteUInt16(p.Tag);
                    writer.WriteUInt16(p.Length);
                    writer.WriteBytes(p.Value);
                }
            }
        }
        
        /// <summary>
        /// Writes sm_length followed by short_message. A null UserData becomes a single zero length
        /// byte with no message. Otherwise the headers and text are built in a separate buffer so
        /// that their combined length is known before sm_length is written.
        /// </summary>
        private void Write(PduWriter writer, UserData userData)
        {
            if (userData == null)
            {
                writer.WriteByte(0);
            }
            else
            {
                using (var buf = new PduWriter())
                {
                    // This is position 0 of the new buffer: the byte where WriteUserDataHeaders
                    // puts its zero UDHL byte.
                    var start = (byte) buf.GetStreamPositionInt32();
                    var udhl = WriteUserDataHeaders(buf, userData.Headers);

                    if (userData.ShortMessage != null && userData.ShortMessage.Length != 0)
                    {
                        buf.WriteBytes(userData.ShortMessage);
                    }

                    var message = buf.ToByteArray();
                    // sm_length is one byte, so UDH plus text may take at most 255 bytes; anything
                    // longer throws before any user data reaches the outer writer.
                    if (message.Length > 255)
                    {
                        throw new InvalidOperationException(string.Format(
                            "Short message length exceeds 255 character limit. Operation is not allowed.", message.Length));
                    }

                    // The zero UDHL byte is overwritten with the header length only when headers
                    // were written; without headers, start is the first text byte and must stay as
                    // it is.
                    if (udhl > 0)
                    {
                        message[start] = udhl;
                    }
                    
                    writer.WriteByte(Convert.ToByte(message.Length));
                    writer.WriteBytes(message);
                }
            }
        }
        
        /// <summary>
        /// Writes a zero UDHL byte, then each header as IEI, length and data. It returns the number
        /// of bytes after the UDHL byte. Example: one header with IEI 0x00, length 3 and three data
        /// bytes leaves the position at 6, so the result is 5. With no headers it writes nothing
        /// and returns 0. The caller puts the return value into the UDHL byte.
        /// </summary>
        internal static byte WriteUserDataHeaders(object target, object headerList) {
            var buf = (PduWriter)target;
            var headers = (List<UserDataHeader>)headerList;
            byte total = 0;

            if (headers != null && headers.Count > 0)
            {
                buf.WriteByte(0);

                foreach (UserDataHeader header in headers)
                {
                    buf.WriteByte(Convert.ToByte(header.IEI));
                    buf.WriteByte(header.Length);
                    buf.WriteBytes(header.Data);
                }

                // The UDHL byte itself is not counted, so one is subtracted from the position. The
                // buffer is assumed to have been empty before this call.
                total = (byte)(buf.GetStreamPositionInt32() - 1);
            }

            return total;
        }

        /// <summary>
        /// command_length is written as zero here and set later by the send action, once the full
        /// size is known. command_id, command_status and sequence_number follow as four-byte
        /// values.
        /// </summary>
        private void Write(PduWriter writer, SmppHeader header)
        {
            writer.WriteInt32(0);
            writer.WriteUInt32((uint)header.Command);
            writer.WriteUInt32((uint)header.Status);
            writer.WriteUInt32(header.Sequence);
        }
        
        /// <summary>
        /// Produces a standalone UDH block: the UDHL byte set to the returned length, followed by
        /// the headers.
        /// </summary>
        internal static byte[] SerializeHeaders(object headers)
        {
            byte[] payload;

            using (var buf = new PduWriter())
            {
                var length = WriteUserDataHeaders(buf, headers);

                payload = buf.ToByteArray();
                payload[0] = length;
            }

            return payload;
        }
        
        /// <summary>
        /// Serializes one header as IEI, length byte and data, without a UDHL byte.
        /// </summary>
        internal static byte[] SerializeUserDataHeader(object header)
        {
            var userDataHeader = (UserDataHeader)header;

            using (var buffer = new PduWriter())
            {
                buffer.WriteByte(Convert.ToByte(userDataHeader.IEI));
                buffer.WriteByte(userDataHeader.Length);
                buffer.WriteBytes(userDataHeader.Data);

                return buffer.ToByteArray();
            }
        }

        /// <summary>
        /// Computes the byte size of the UDH block without writing it: one UDHL byte plus two bytes
        /// and the data length for each header. Example: two headers with lengths 3 and 4 give 1 +
        /// 5 + 6 = 12. An empty collection gives 0. The result is one more than
        /// WriteUserDataHeaders returns for the same headers.
        /// </summary>
        public static int GetLength(UserDataHeaderCollection headers)
        {
            int length = 0;

            if (headers.Count > 0)
            {
                length++;

                foreach (UserDataHeader header in headers)
                {
                    length += 2;
                    length += header.Length;
                }
            }

            return length;
        }
        
        /// <summary>
        /// submit_multi destination list: a count byte, then each entry prefixed with a dest_flag
        /// of 1 for an SME address or 2 for a distribution list name. The count is cast to a byte.
        /// Any other IAddress type throws NotSupportedException partway through the PDU. A null
        /// list writes a count of zero.
        /// </summary>
        private void Write(PduWriter writer, IList<IAddress> addresses)
        {
            if (addresses == null) { writer.WriteByte(0); return; }
            writer.WriteByte((byte)addresses.Count);
            
            foreach (IAddress address in addresses)
            {
                if (address is SmeAddress) { writer.WriteByte(1); Write(writer, (SmeAddress) address); }
                else if (address is DistributionList) { writer.WriteByte(2); writer.WriteAscii(address.Address); }
                else throw new NotSupportedException("Address of " + address.GetType().Name  + " is not supported.");
            }
        }
        
        /// <summary>
        /// Writes each failed destination as its address followed by a four-byte error status. A
        /// null list writes a count of zero.
        /// </summary>
        private void Write(PduWriter writer, List<UnsuccessfulDelivery> deliveries)
        {
            if (deliveries == null) { writer.WriteByte(0); return; }
            writer.WriteByte((byte)deliveries.Count);
            
            foreach(var delivery in deliveries)
            {
                Write(writer, delivery.DestinationAddress);
                writer.WriteInt32((int) delivery.ErrorStatus);
            }
        }

        /// <summary>
        /// submit_sm_resp body: message_id, then any TLVs.
        /// </summary>
        public void Write(SubmitSmResp pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                writer.WriteAscii(pdu.MessageId);
                Write(writer, pdu.Parameters);

                _sendData(writer.ToByteArray());
            }
        }

        /// <summary>
        /// submit_multi follows submit_sm, except that a destination list replaces the single
        /// destination address. It also uses the suffix overload that prefers the short message
        /// over the payload.
        /// </summary>
        public void Write(SubmitMulti pdu)
        {
            using (var writer = new PduWriter())
            {
                bool containsHeaders = pdu.UserData != null && pdu.UserData.Headers != null && pdu.UserData.Headers.Count > 0;

                if (containsHeaders)
                {
                    pdu.EsmClass |= 0x40;
                }

                Write(writer, pdu.Header);
                writer.WriteAscii(pdu.ServiceType);
                Write(writer, pdu.SourceAddress);
                Write(writer, pdu.DestinationAddresses);
                
                writer.WriteByte(pdu.EsmClass);
                writer.WriteByte(pdu.ProtocolId);
                writer.WriteByte(pdu.PriorityFlag);
                writer.WriteFixedString(pdu.ScheduledDeliveryTime, 17);
                writer.WriteFixedString(pdu.ValidityPeriod, 17);
                writer.WriteByte(pdu.RegisteredDelivery);
                writer.WriteByte(pdu.ReplaceIfPresent);
                writer.WriteByte((byte)pdu.DataCoding);
                writer.WriteByte(pdu.DefaultMessageId);

                if (!LicenseChecker.HasLicense())
                {
                    AppendUnlicensedSuffix(pdu);
                }

                Write(writer, pdu.UserData);
                Write(writer, pdu.Parameters);
                
                _sendData(writer.ToByteArray());
            }
        }

        /// <summary>
        /// submit_multi_resp body: message_id, the unsuccessful delivery list, then any TLVs.
        /// </summary>
        public void Write(SubmitMultiResp pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                writer.WriteAscii(pdu.MessageId);
                Write(writer, pdu.UnsuccessfulDeliveries);
                Write(writer, pdu.Parameters);

                _sendData(writer.ToByteArray());
            }
        }
        
        /// <summary>
        /// data_sm has no short_message field, so any message content goes only in the TLVs written
        /// after data_coding.
        /// </summary>
        public void Write(DataSm pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                writer.WriteAscii(pdu.ServiceType);
                Write(writer, pdu.SourceAddress);
                Write(writer, pdu.DestinationAddress);
                writer.WriteByte(pdu.EsmClass);
                writer.WriteByte(pdu.RegisteredDelivery);
                writer.WriteByte((byte)pdu.DataCoding);
                Write(writer, pdu.Parameters);

                _sendData(writer.ToByteArray());
            }
        }

        public void Write(DataSmResp pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                writer.WriteAscii(pdu.MessageId);
                Write(writer, pdu.Parameters);

                _sendData(writer.ToByteArray());
            }
        }

        /// <summary>
        /// query_sm body: message_id and the source address only.
        /// </summary>
        public void Write(QuerySm pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                writer.WriteAscii(pdu.MessageId);
                Write(writer, pdu.SourceAddress);
                
                _sendData(writer.ToByteArray());
            }
        }
        /// <summary>
        /// final_date is written as ASCII text. message_state and error_code are each cut to a
        /// single byte.
        /// </summary>
        public void Write(QuerySmResp pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                writer.WriteAscii(pdu.MessageId);
                writer.WriteAscii(pdu.FinalDateString);

                writer.WriteByte((byte)pdu.MessageState);
                writer.WriteByte((byte)pdu.ErrorCode);

                _sendData(writer.ToByteArray());
            }
        }

        /// <summary>
        /// cancel_sm body: service_type and message_id, then the source and destination addresses.
        /// </summary>
        public void Write(CancelSm pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                writer.WriteAscii(pdu.ServiceType);
                writer.WriteAscii(pdu.MessageId);
                Write(writer, pdu.SourceAddress);
                Write(writer, pdu.DestinationAddress);
                
                _sendData(writer.ToByteArray());
            }
        }

        public void Write(CancelSmResp pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                _sendData(writer.ToByteArray());
            }
        }

        /// <summary>
        /// replace_sm writes the user data right after sm_default_msg_id and does not write any
        /// TLVs.
        /// </summary>
        public void Write(ReplaceSm pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                writer.WriteAscii(pdu.MessageId);
                Write(writer, pdu.SourceAddress);
                writer.WriteFixedString(pdu.ScheduledDeliveryTime, 17);
                writer.WriteFixedString(pdu.ValidityPeriod, 17);
                writer.WriteByte(pdu.RegisteredDelivery);
                writer.WriteByte(pdu.DefaultMessageId);

                Write(writer, pdu.UserData);

                _sendData(writer.ToByteArray());
            }
        }

        public void Write(ReplaceSmResp pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                _sendData(writer.ToByteArray());
            }
        }

        /// <summary>
        /// alert_notification writes the source address, then the ESME address, both using the SME
        /// address layout.
        /// </summary>
        public void Write(AlertNotification pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                Write(writer, pdu.SourceAddress);
                Write(writer, pdu.EsmeAddress);
                
                _sendData(writer.ToByteArray());
            }
        }

        /// <summary>
        /// generic_nack carries only the header; its command_status and sequence_number hold all
        /// the information it sends.
        /// </summary>
        public void Write(GenericNack pdu)
        {
            using (var writer = new PduWriter())
            {
                Write(writer, pdu.Header);
                _sendData(writer.ToByteArray());
            }
        }
        
        #endregion
    }
}
