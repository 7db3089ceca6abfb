/*
 * Collects the fields of an outgoing short message through chained calls and turns them into one
 * or more PDUs of type TP. Each chained call stores a value and returns the builder as its
 * implementing type TB. Create converts text to bytes through the client, picks a size limit from
 * the data coding, and either builds one PDU or splits the bytes into parts. The parts are
 * numbered from 1 and share one reference number taken from the client's sequence generator. Parts
 * are linked either by SAR optional parameters or by an 8-bit concatenation user data header, and
 * the bytes go either in short_message or in the message_payload TLV. Each PDU comes from the
 * subclass's CreateMessage and then receives every stored TLV and every registered action in
 * DoCustomActions.
 */
namespace Solsanex.SMPP.Builders
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Collections.Generic;

    using Solsanex.SMPP;
    using Solsanex.SMPP.Common;
    using Solsanex.SMPP.Exceptions;
    using Solsanex.SMPP.PDU;

    // TB denotes the Implementing Type 
    // TP denotes the Pdu Type

    internal abstract class Builder<TB, TP> : IBuilder<TP>
     where TB : class
     where TP : IOptionalParameters, IUserData
    {
        /// <summary>
        /// Raw message bytes set by Data, used as they are, whereas _text is encoded by the client
        /// with _dataCoding at create time. Text and Data each refuse to run once the other holds a
        /// non-null value.
        /// </summary>
        protected byte[] ByteArray;
        protected string _text;

        protected AddressTON _sourceAddrTON;
        protected AddressNPI _sourceAddrNPI;
        protected string _sourceAddr;

        protected AddressTON _destAddrTON;
        protected AddressNPI _destAddrNPI;
        protected string _destAddr;

        protected string _serviceType;

        /// <summary>
        /// Set by MessageInPayload; makes CreateSMS carry the bytes in the message_payload TLV
        /// instead of short_message.
        /// </summary>
        protected bool _messageInPayload;

        //SAR must be used to send message longer the 140/(160) bytes
        protected bool _concatenationInSAR;

        #region ISmsBuilder

        /// <summary>
        /// Throws if Data already stored a non-null array; calling Text again just replaces the
        /// earlier text.
        /// </summary>
        public virtual TB Text(string text)
        {
            if (ByteArray != null) throw new InvalidOperationException("You cannot define both Text and Data at the same time.");
            _text = text;
            return this as TB;
        }

        public virtual TB Data(byte[] byteArray)
        {
            if (_text != null) throw new InvalidOperationException("You cannot define both Text and Data at the same time.");
            ByteArray = byteArray;
            return this as TB;
        }

        /// <summary>
        /// TON and NPI are inferred from the address string by GetAddrTon and GetAddrNpi; the
        /// overloads below take them explicitly.
        /// </summary>
        public TB From(string sourceAddr)
        {
            _sourceAddrTON = GetAddrTon(sourceAddr);
            _sourceAddrNPI = GetAddrNpi(sourceAddr);
            _sourceAddr = sourceAddr;
            return this as TB;
        }

        public TB From(string sourceAddr, AddressTON ton, AddressNPI npi)
        {
            _sourceAddrTON = ton;
            _sourceAddrNPI = npi;
            _sourceAddr = sourceAddr;
            return this as TB;
        }

        public TB From(string sourceAddr, byte ton, byte npi)
        {
            // The byte goes through its decimal string to Enum.Parse, so a numeric value is
            // accepted even if AddressTON has no member with that value.
            _sourceAddrTON = (AddressTON)Enum.Parse(typeof(AddressTON), ton.ToString(CultureInfo.InvariantCulture));
            _sourceAddrNPI = (AddressNPI)Enum.Parse(typeof(AddressNPI), npi.ToString(CultureInfo.InvariantCulture));
            _sourceAddr = sourceAddr;
            return this as TB;
        }

        public virtual TB To(string destAddr)
        {
            _destAddrTON = GetAddrTon(destAddr);
            _destAddrNPI = GetAddrNpi(destAddr);
            _destAddr = destAddr;
            return this as TB;
        }

        public virtual TB To(string destAddr, AddressTON ton, AddressNPI npi)
        {
            _destAddrTON = ton;
            _destAddrNPI = npi;
            _destAddr = destAddr;
            return this as TB;
        }

        public virtual TB To(string destAddr, byte ton, byte npi)
        {
            _destAddrTON = (AddressTON)Enum.Parse(typeof(AddressTON), ton.ToString(CultureInfo.InvariantCulture));
            _destAddrNPI = (AddressNPI)Enum.Parse(typeof(AddressNPI), npi.ToString(CultureInfo.InvariantCulture));
            _destAddr = destAddr;
            return this as TB;
        }

        public TB Coding(DataCodings dataCoding)
        {
            _dataCoding = dataCoding;
            return this as TB;
        }

        public TB ServiceType(string type)
        {
            _serviceType = type;
            return this as TB;
        }

        /// <summary>
        /// Also sets the SAR flag; the payload branch of CreateSMS links its parts with SAR
        /// parameters in any case.
        /// </summary>
        public TB MessageInPayload()
        {
            _messageInPayload = true;
            ConcatenationInSAR();
            return this as TB;
        }

        // User need to ask here to force SAR concatenation mechanism.
        // Here we have bug in 3GPP2_SMPP spec - it does not describe SAR concatenation mechanism usage.
        // Actually here we really need to ask user about concatenation mechanishm.
        public TB ConcatenationInSAR()
        {
            _concatenationInSAR = true;
            return this as TB;
        }

        /// <summary>
        /// Each call appends a TLV to _optional without checking for duplicates, and every PDU
        /// built later receives all of them.
        /// </summary>
        public TB AddParameter(ushort tag, byte[] value)
        {
            _optional.Add(new TLV(tag, value));
            return this as TB;
        }

        public TB AddParameter(OptionalTags tag, byte[] value)
        {
            _optional.Add(new TLV(tag, value));
            return this as TB;
        }

        public TB AddParameter(ushort tag, string value)
        {
            // The string is sent NUL-terminated in ASCII, so any character outside ASCII is
            // replaced by '?' by the encoder.
            _optional.Add(new TLV(tag, Encoding.ASCII.GetBytes(value + Convert.ToChar(0x00).ToString())));
            return this as TB;
        }

        #endregion

        #region protected methods
        /// <summary>
        /// All digits and exactly 8 characters long gives National, more than 8 gives
        /// International, and fewer gives Unknown; any non-digit gives Alphanumeric. For example,
        /// "123456789" is International, "INFO" is Alphanumeric and an empty string is Unknown.
        /// </summary>
        protected AddressTON GetAddrTon(string address)
        {
            for (int i = 0; i < address.Length; i++)
            {
                if (!Char.IsDigit(address, i)) return AddressTON.Alphanumeric;
            }

            if (address.Length == 8) return AddressTON.National;

            if (address.Length > 8)
                return AddressTON.International;

            return AddressTON.Unknown;
        }

        /// <summary>
        /// Returns ISDN only when every character is a digit, so an empty string also yields ISDN.
        /// </summary>
        protected AddressNPI GetAddrNpi(string address)
        {
            for (int i = 0; i < address.Length; i++)
            {
                if (!Char.IsDigit(address, i))
                {
                    return AddressNPI.Unknown;
                }
            }

            return AddressNPI.ISDN;
        }

        IList<TP> IBuilder<TP>.Create(SmppClientBase client)
        {
            return CreateSMS(client);
        }

        /// <summary>
        /// Text takes precedence over Data: when _text is set, the client encodes it with the
        /// current coding; otherwise ByteArray is used, and it may be null.
        /// </summary>
        protected virtual IList<TP> CreateSMS(SmppClientBase client)
        {
            byte[] messageBytes = ByteArray;
            if (_text != null) messageBytes = client.GetMessageBytes(_text, _dataCoding);

            var retVal = new List<TP>();
            // For 7-bit codings each byte stands for one septet, so 140 bytes carry floor(140 × 8
            // / 7) = 160 characters; other codings keep the 140-byte limit.
            var payloadMaxBytes = _shortMessageMaxBytes;

            // 7bit Default/7bit Latin-1
            if (_dataCoding == DataCodings.Default ||
                _dataCoding == DataCodings.Latin1 ||
                _dataCoding == DataCodings.DefaultFlashSMS
                )
            {
                //7 bit!!! Not 8
                payloadMaxBytes = Convert.ToInt32(Math.Floor(
                    Convert.ToDouble(_shortMessageMaxBytes) * 8 / 7));
            }

            if (!_messageInPayload) // Sending "classic SMS"
            {
                // A null message, or one within the limit, becomes a single PDU with no linking
                // data; a null simply stays null in ShortMessage.
                if (messageBytes == null || messageBytes.Length <= payloadMaxBytes)
                {
                    var pdu = CreateMessage();
                    pdu.UserDataPdu = new UserData();
                    pdu.UserDataPdu.ShortMessage = messageBytes;
                    DoCustomActions(pdu);
                    retVal.Add(pdu);
                }
                else // Long message
                {
                    // Each part gives up 6 bytes for an 8-bit concatenation header, leaving 134
                    // bytes, or floor(134 × 8 / 7) = 153 septets for 7-bit codings. A
                    // 161-character default-alphabet text with no extension characters therefore
                    // splits into parts of 153 and 8.
                    payloadMaxBytes = _shortMessageMaxBytes - 6;

                    // 7bit Default/7bit Latin-1
                    if (_dataCoding == DataCodings.Default ||
                        _dataCoding == DataCodings.Latin1 ||
                        _dataCoding == DataCodings.DefaultFlashSMS
                        )
                    {
                        //7 bit!!! Not 8
                        payloadMaxBytes = Convert.ToInt32(Math.Floor(
                            Convert.ToDouble(payloadMaxBytes)*8/7));
                    }

                    var parts = SplitMessageOnParts(_dataCoding, messageBytes, payloadMaxBytes);
                    // One reference number ties all parts of this message together. The counter i
                    // starts at 1, and Convert.ToByte throws an OverflowException if there are
                    // more than 255 parts.
                    Byte bytReference = client.SequenceGenerator.NextReferenceNumber();

                    int i = 1;
                    foreach (var part in parts)
                    {
                        var pdu = CreateMessage();
                        pdu.UserDataPdu = new UserData();

                        if (_concatenationInSAR)
                        {
                            pdu.Optional.AddSARReferenceNumber(Convert.ToUInt16(bytReference));
                            pdu.Optional.AddSARSequenceNumber(Convert.ToByte(i));
                            pdu.Optional.AddSARTotalSegments(Convert.ToByte(parts.Count));
                            // Only the last part gets false, which tells the receiver that no more
                            // segments follow.
                            pdu.Optional.AddMoreMessagesToSend(i < parts.Count);
                        }
                        else
                        {
                            //We don't know user will use it in real life or not
                            pdu.UserDataPdu.Headers.Add(new Common.Headers.ConcatenatedShortMessages8bit(bytReference, Convert.ToByte(parts.Count), Convert.ToByte(i)));
                        }

                        // Set before DoCustomActions, so custom actions see each part's final
                        // content and linking data.
                        pdu.UserDataPdu.ShortMessage = part;
                        DoCustomActions(pdu);
                        retVal.Add(pdu);
                        i++;
                    }
                }
            }
            else // message in payload
            {
                // Even in payload mode, a message over the short-message limit is split, and each
                // part is carried in message_payload and linked by SAR parameters whether or not
                // the SAR flag is set.
                if (messageBytes.Length <= payloadMaxBytes)
                {
                    var pdu = CreateMessage();
                    pdu.Optional.AddMessagePayload(messageBytes);
                    DoCustomActions(pdu);
                    retVal.Add(pdu);
                }
                else
                {
                    payloadMaxBytes = _shortMessageMaxBytes - 6;

                    // 7bit Default/7bit Latin-1
                    if (_dataCoding == DataCodings.Default ||
                        _dataCoding == DataCodings.Latin1 ||
                         _dataCoding == DataCodings.DefaultFlashSMS
                        )
                    {
                        //7 bit!!! Not 8
                        payloadMaxBytes = Convert.ToInt32(Math.Floor(
                            Convert.ToDouble(payloadMaxBytes)*8/7));
                    }

                    var parts = SplitMessageOnParts(_dataCoding, messageBytes, payloadMaxBytes);
                    Byte bytReference = client.SequenceGenerator.NextReferenceNumber();

                    int i = 1;
                    foreach (var part in parts)
                    {
                        var pdu = CreateMessage();

                        pdu.Optional.AddSARReferenceNumber(Convert.ToUInt16(bytReference));
                        pdu.Optional.AddSARSequenceNumber(Convert.ToByte(i));
                        pdu.Optional.AddSARTotalSegments(Convert.ToByte(parts.Count));
                        pdu.Optional.AddMoreMessagesToSend((i < parts.Count));

                        pdu.Optional.AddMessagePayload(part);

                        DoCustomActions(pdu);
                        retVal.Add(pdu);
                        i++;
                    }
                }
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// TLVs added by AddParameter, which are copied into every PDU this builder creates.
        /// </summary>
        readonly TLVCollection _optional = new TLVCollection();
        /// <summary>
        /// Byte limit of short_message for one PDU; the 7-bit limit and the multi-part limits are
        /// derived from it.
        /// </summary>
        protected Int32 _shortMessageMaxBytes = 140;
        /// <summary>
        /// Used until Coding is called; it also selects septet counting in CreateSMS and
        /// SplitMessageOnParts.
        /// </summary>
        protected DataCodings _dataCoding = DataCodings.Default;

        /// <summary>
        /// Callbacks registered with Set, run on each PDU in the order they were added.
        /// </summary>
        private readonly List<SmsAction<TP>> _actions = new List<SmsAction<TP>>();

        public TB Set(SmsAction<TP> action)
        {
            _actions.Add(action);
            return this as TB;
        }

        /// <summary>
        /// Called once per PDU, so each part is a separate message object.
        /// </summary>
        protected abstract TP CreateMessage();

        /// <summary>
        /// Stored TLVs are added before the actions run, so an action can inspect or change them on
        /// that PDU.
        /// </summary>
        protected void DoCustomActions(TP pdu)
        {
            foreach (var param in _optional)
            {
                pdu.Optional.Add(param);
            }

            foreach (var action in _actions) action.Invoke(pdu);
        }


        /// <summary>
        /// Cuts messageBytes into consecutive chunks. For 7-bit codings, the listed extension
        /// values count 2 unless the previous byte is 0x1B. For other codings, each chunk is
        /// exactly maxLength bytes except a shorter last one; for example, 300 bytes at 134 give
        /// chunks of 134, 134 and 32.
        /// </summary>
        protected List<byte[]> SplitMessageOnParts(DataCodings dataCoding, byte[] messageBytes, Int32 maxLength)
        {
            var retVal = new List<byte[]>();
            int countChars = 0;

            for (int i = 0; i < messageBytes.Length;)
            {
                countChars = 0;

                // 7bit in bytes, so countChars == countBytes
                if (dataCoding == DataCodings.Default ||
                    dataCoding == DataCodings.Latin1 ||
                    dataCoding == DataCodings.DefaultFlashSMS
                    )
                {
                    int countBytes = 0;
                    // A two-septet character that would take a part over maxLength is left for the
                    // next part.
                    for (int j = 0; countBytes < maxLength && j < messageBytes.Length - i; j++)
                    {
                        // if _ESC, count all as 1
                        var previousIsEsc = (i + j) > 0 // currentIndex - 1 >= 0
                            && messageBytes[i + j - 1] == 0x1B; // _ESC byte

                        // if ^[]...... or €, count 2
                        if (!previousIsEsc)
                        {
                            switch (messageBytes[i + j])
                            {
                                case 0x0C: // ESC ^L     FORM FEED
                                case 0x5c: // ESC /      REVERSE SOLIDUS
                                case 0x5D: // ESC        RIGHT SQUARE BRACKET
                                case 0x5E: // ESC ^      CIRCUMFLEX ACCENT
                                case 0x7B: // ESC ^[     LEFT CURLY BRACKET (1.1)
                                case 0x7C: // ESC ^]     VERTICAL LINE (1.2)
                                case 0x7D: // ESC ^}     RIGHT CURLY BRACKET (1.3)
                                case 0x7E: // ESC ^~     TILDE (-.-)
                                case 0xA4: // ESC ^e     CURRENCY SIGN (¤)
                                    countBytes += 2;
                                    break;

                                default:
                                    countBytes++;
                                    break;
                            }
                        }
                        else
                        {
                            countBytes++;
                        }

                        // Breaking before countChars++ leaves the byte that overflowed for the
                        // next part. For example, with maxLength 153 and 152 already counted, a
                        // 0x7B would reach 154, so the part ends after 152 bytes.
                        if (countBytes > maxLength)
                            break;

                        countChars++;
                    }
                }
                else
                {
                    // Non-7-bit codings are split purely by byte count, and the last chunk is
                    // trimmed to whatever remains.
                    countChars = maxLength;

                    if (i + countChars > messageBytes.Length)
                        countChars = messageBytes.Length - i;
                }

                var retPart = new byte[countChars];
                Array.Copy(messageBytes, i, retPart, 0, retPart.Length);
                retVal.Add(retPart);
                i += countChars;
            }

            return retVal;
        }

        protected string FormatDateTime(DateTime dateTime)
        {
            // Offset from UTC in quarter hours, rounded by Convert.ToInt16. UTC+2 gives 120 / 15 =
            // 8, written "08+", and UTC-5:30 gives -22, written "22-".
            int minutes = Convert.ToInt16(((dateTime - dateTime.ToUniversalTime()).TotalMinutes / 15));
            string sign = "+";
            if (minutes < 0)
                sign = "-";

            // The quarter hours are written without their sign; "f" adds tenths of a second, for
            // 16 characters in all.
            return string.Format("{0:yyMMddHHmmssf}{1:00}{2}", dateTime, Math.Abs(minutes), sign);
        }

        protected string FormatTimeSpan(TimeSpan timeSpan)
        {
            // Relative period with years and months fixed at zero and sub-second parts dropped: 1
            // day, 2 hours, 3 minutes and 4 seconds give "000001020304000R".
            return string.Format("0000{0:00}{1:00}{2:00}{3:00}000R", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
    }
}
