/*
 * Collects message content, addresses, data coding, optional TLVs, user data headers and callbacks
 * through fluent setters, then turns them into one or more request PDUs. EncodeSegments picks a
 * segment source: binary data cut into byte chunks, text handed to a segmenter with an encoding
 * resolved from the data coding and headers, or a plain segment list when neither was set. For
 * each segment it asks the subclass's CreatePdu for a request and puts the segment in either a
 * message payload TLV or the user data. When there is more than one segment it adds SAR TLVs or a
 * concatenation header, then appends the builder's TLVs and runs the callbacks. The UseSar flag
 * and the concatenation reference are shared by the concatenation setters and that loop, so the
 * last setter called decides how parts are linked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solsanex.SMPP;
using Solsanex.SMPP.Builders;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Headers;
using Solsanex.SMPP.Parameters;
using Solsanex.SMPP.PDU;
using System.Runtime.CompilerServices;
using Localization;
using Diagnostics2;
using System.Text;
using SegmentContracts;
using ByteChunks;
using SegmentLists;
using StatusFlags;
using App.Messaging;
using SmsEncoding;
using ParameterContracts;
using UserDataContracts;

namespace Sms
{
    /// <summary>
    /// Fluent base for building SMPP request packets: setters return this as TBuilder, so
    /// TBuilder must be a type this instance can be cast to, or every setter returns null.
    /// </summary>
    internal abstract class SmppRequestBuilderBase<TBuilder,TRequest>: IBuilder<TRequest>, ISourceAddressBuilder<TBuilder>, IDestinationAddressBuilder<TBuilder>, IParametersBuilder<TBuilder> where TBuilder: class where TRequest: SmppRequest
    {
        /// <summary>
        /// Binary content set by Data; while it is non-null, Text throws, and while MessageText is
        /// non-null, Data throws.
        /// </summary>
        protected byte[] ShortMessage;

        protected string	MessageText;
        
        protected SmeAddress SourceAddress;
        protected SmeAddress DestinationAddress;
        /// <summary>
        /// Set to DataCodings.Default by the constructor; it is read only on the text branch, where
        /// it goes into encoding resolution.
        /// </summary>
        protected DataCodings DataCoding;
        
        /// <summary>
        /// Every TLV here is appended to every generated request, so each part of a split message
        /// carries the same set.
        /// </summary>
        private readonly TLVCollection			optionalParameters;
        /// <summary>
        /// Filled by Data(header, data) and AddUserDataHeader; copied into each part's user data,
        /// and its encoded length is taken off the room for content.
        /// </summary>
        private readonly UserDataHeaderCollection userDataHeaders;

        /// <summary>
        /// Per-part size limit: 140 from the constructor, or the value passed to MessageInPayload,
        /// which is 65535 by default.
        /// </summary>
        protected ushort MessagePayloadLength;
        protected string ServiceTypeValue;

        /// <summary>
        /// Once MessageInPayload sets this, nothing in this class clears it.
        /// </summary>
        protected bool MessageInPayloadEnabled;	
        protected bool UseSar;
        /// <summary>
        /// Zero unless a concatenation setter supplies one; it is widened to ushort for the SAR TLV
        /// and used as a byte in the 8-bit concatenation header.
        /// </summary>
        protected byte ConcatenationReference;

        private readonly List<Action<TRequest>> callbacks;

        /// <summary>
        /// Called once per segment, and each result is filled in and collected separately, so it
        /// has to hand back a new request on each call.
        /// </summary>
        protected abstract TRequest CreatePdu();

        #region IParametersBuilder<T> Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual TBuilder Text(string text)
        {
            if (ShortMessage != null)
            {
                throw new InvalidOperationException(StringTable.GetString(13148));
            }
            MessageText = text;
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual TBuilder Data(byte[] data)
        {
            // Passing null header data means no headers are parsed or added.
            return Data(null, data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual TBuilder Data(byte[] headerData, byte[] data)
        {
            if (MessageText != null)
            {
                throw new InvalidOperationException(StringTable.GetString(13148));
            }
            // Parsed headers are appended to the same collection AddUserDataHeader uses, so
            // calling Data twice replaces the data but adds the headers twice.
            if (headerData != null)
            {
                UserDataHeaderCollection headers = SmppReader.ReadUserDataHeaders(headerData);
                foreach (UserDataHeader header in headers)
                {
                    userDataHeaders.Add(header);
                }
            }
            ShortMessage = data;
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder From(string address)
        {
            SourceAddress = new SmeAddress(address);
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder From(SmeAddress address)
        {
            SourceAddress = address;
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder From(string address, AddressTON ton, AddressNPI npi)
        {
            SourceAddress = new SmeAddress(address, ton, npi);
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual TBuilder To(string address)
        {
            DestinationAddress = new SmeAddress(address);
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual TBuilder To(SmeAddress address)
        {
            DestinationAddress = address;
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual TBuilder To(string address, AddressTON ton, AddressNPI npi)
        {
            DestinationAddress = new SmeAddress(address, ton, npi);
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder Coding(DataCodings coding)
        {
            DataCoding = coding;
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder ServiceType(string type)
        {
            ServiceTypeValue = type;
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder MessageInPayload(ushort maxLength = 65535)
        {
            MessageInPayloadEnabled = true;
            MessagePayloadLength = maxLength;
            UseSar = true;
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder ConcatenationInSAR()
        {
            // Uses reference number 0.
            return ConcatenationInSAR(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder ConcatenationInSAR(byte referenceNumber)
        {
            ConcatenationReference = referenceNumber;
            UseSar = true;
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder ConcatenationInUDH()
        {
            return ConcatenationInUDH(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder ConcatenationInUDH(byte referenceNumber)
        {
            // The 8-bit concatenation header this selects is added to each part only when the
            // message splits into more than one part.
            UseSar = false;
            ConcatenationReference = referenceNumber;
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder AddParameter(TLV tlv)
        {
            optionalParameters.Add(tlv);
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder AddParameter(ushort tag, byte[] value)
        {
            optionalParameters.Add(new TLV(tag, value));
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder AddParameter(OptionalTags tag, byte[] value)
        {
            optionalParameters.Add(new TLV(tag, value));
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder AddParameter(ushort tag, string value)
        {
            // A NUL character is appended before ASCII encoding, so "ab" becomes three bytes
            // ending in zero; characters outside ASCII become '?'.
            optionalParameters.Add(new TLV(tag, ASCIIEncoding.ASCII.GetBytes(value + Convert.ToChar(0))));
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder AddUserDataHeader(UserDataHeader header)
        {
            userDataHeaders.Add(header);
            return this as TBuilder;
        }

        #endregion IParametersBuilder<T> Members

        #region IBuilder<T> Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        TRequest[] IBuilder<TRequest>.Create(SmppClientBase client)
        {
            // Uses the client's encoding mapper and then passes the requests through
            // EnsureReferenceNumber with the client's SequenceGenerator; the mapper overload below
            // skips that step and keeps ConcatenationReference as set.
            return EncodeSegments(client.EncodingMapper).EnsureReferenceNumber(client.SequenceGenerator).ToArray<TRequest>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        TRequest[] IBuilder<TRequest>.Create(EncodingMapper mapper)
        {
            return EncodeSegments(mapper);
        }

        #endregion IBuilder<T> Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual TRequest[] EncodeSegments(EncodingMapper mapper)
        {
            ISegmentSource source = null;

            if (ShortMessage != null)
            {
                // Example without SAR, with a 140 limit and 6 bytes of headers: 140 - 6 = 134, and
                // data longer than that loses 5 more, leaving 129 per part. With no headers and
                // 300 bytes, 140 becomes 134.
                int headersLength = SmppWriter.GetLength(userDataHeaders);
                // With SAR or payload mode, concatenation goes into TLVs rather than the user
                // data, so no concatenation header comes off MessagePayloadLength.
                int segmentSize = MessagePayloadLength;
                if (!UseSar)
                {
                    segmentSize -= headersLength;
                    if (ShortMessage.Length > segmentSize)
                    {
                        // Five bytes are held back for the concatenation header added later to
                        // each part, six when it also needs the UDHL byte. This only happens when
                        // the data will not fit in one part, so a short message keeps the full room.
                        segmentSize -= headersLength == 0 ? 6 : 5;
                    }
                }
                else if (!MessageInPayloadEnabled)
                {
                    // With SAR the caller-supplied headers still travel in every part's user data.
                    segmentSize -= headersLength;
                }
                // In SAR payload mode the whole MessagePayloadLength is used, because neither
                // branch above subtracts anything.
                source = new ByteArraySegmenter(ShortMessage, segmentSize);
            }
            else if (MessageText != null)
            {
                EncodingResolver resolver = new EncodingResolver(mapper);
                StatusFlagHolder options = new StatusFlagHolder();
                // The segmenter gets the same inputs as the binary branch: whether the
                // concatenation header eats into the part size, the length of the headers in each
                // part, and the size limit. Convert.ToByte throws if the headers exceed 255 bytes.
                options.SetConcatenateInHeader(!UseSar);
                // In SAR payload mode the header length is passed as 0, which matches the binary
                // branch leaving the limit untouched in that mode.
                options.SetHeadersLength(Convert.ToByte(UseSar && MessageInPayloadEnabled ? 0 : SmppWriter.GetLength(userDataHeaders)));
                options.SetMessageLength(MessagePayloadLength);
                source = new MessageSegmenter(MessageText, resolver.ResolveEncoding(DataCoding, userDataHeaders), options);
            }
            else
            {
                // Used when neither Text nor Data was called; the number of requests built is
                // whatever this source's GetSegments returns.
                source = new ReadOnlySegmentList();
            }

            List<TRequest> requests = new List<TRequest>();
            // One-based part number fed to the SAR sequence TLV and the concatenation header.
            // Convert.ToByte on the segment count throws when there are more than 255 parts and
            // the multi-part branches run.
            byte sequence = 1;
            IReadOnlyList<ArraySegment<byte>> segments = source.GetSegments();

            for (int index = 0; index < source.GetSegments().Count; index++)
            {
                byte[] message = segments[index].ToByteArray();

                TRequest request = CreatePdu();
                // Each request gets the same mapper that was used to encode the segments.
                request.SetEncodingMapper(mapper);

                if (MessageInPayloadEnabled)
                {
                    // Payload mode needs a request type that implements IParameterHolder;
                    // otherwise the exception text includes the type name.
                    IParameterHolder parameterHolder = request as IParameterHolder;

                    if (parameterHolder == null)
                    {
                        throw new InvalidOperationException(StringTable.GetString(13260) + typeof(TRequest).Name + StringTable.GetString(13290));
                    }

                    // A single segment gets only the payload TLV, with no SAR fields.
                    if (source.GetSegments().Count > 1)
                    {
                        parameterHolder.Parameters.Add(new SARReferenceNumberParamter((ushort)ConcatenationReference));
                        parameterHolder.Parameters.Add(new SARSequenceNumberParameter(sequence));
                        parameterHolder.Parameters.Add(new SARTotalSegmentsParameter(Convert.ToByte(source.GetSegments().Count)));
                        // True for every part except the last; with 3 parts, sequences 1 and 2
                        // give true and 3 gives false.
                        parameterHolder.Parameters.Add(new MoreMessagesToSendParameter(sequence < source.GetSegments().Count));
                    }

                    parameterHolder.Parameters.Add(new MessagePayloadParameter(message));
                }
                else
                {
                    // User data mode needs a request type that implements IUserDataHolder.
                    IUserDataHolder userDataHolder = request as IUserDataHolder;

                    if (userDataHolder == null)
                    {
                        throw new InvalidOperationException(StringTable.GetString(13260) + typeof(TRequest).Name + StringTable.GetString(13392));
                    }

                    // Any UserData that CreatePdu already set is kept and filled in; a new one is
                    // made only when it is null.
                    if (userDataHolder.UserData == null)
                    {
                        userDataHolder.UserData = new UserData();
                    }

                    userDataHolder.UserData.ShortMessage = message;

                    // The same header objects are added to every part, ahead of any concatenation
                    // header.
                    foreach (UserDataHeader header in userDataHeaders)
                    {
                        userDataHolder.UserData.Headers.Add(header);
                    }

                    if (source.GetSegments().Count > 1)
                    {
                        if (UseSar)
                        {
                            IParameterHolder parameterHolder = request as IParameterHolder;

                            if (parameterHolder == null)
                            {
                                throw new InvalidOperationException(StringTable.GetString(13474) + typeof(TRequest).Name + StringTable.GetString(13290));
                            }

                            parameterHolder.Parameters.Add(new SARReferenceNumberParamter((ushort)ConcatenationReference));
                            parameterHolder.Parameters.Add(new SARSequenceNumberParameter(sequence));
                            parameterHolder.Parameters.Add(new SARTotalSegmentsParameter(Convert.ToByte(source.GetSegments().Count)));
                            parameterHolder.Parameters.Add(new MoreMessagesToSendParameter(sequence < source.GetSegments().Count));
                        }
                        else
                        {
                            // Arguments are the reference, the total and this part's number, so
                            // part 2 of 3 with reference 0 gives (0, 3, 2). This is the header the
                            // 5 or 6 reserved bytes made room for.
                            userDataHolder.UserData.Headers.Add(new ConcatenatedShortMessages8bit(ConcatenationReference, Convert.ToByte(source.GetSegments().Count), Convert.ToByte(sequence)));
                        }
                    }
                }

                // Builder TLVs go after the concatenation parameters, and callbacks run last, so
                // they see the fully built request and can change it.
                ApplyOptionalParameters(request);
                InvokeCallbacks(request);

                requests.Add(request);
                sequence++;
            }

            return requests.ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TBuilder Set(Action<TRequest> action)
        {
            // Callbacks run in the order they were registered, once per request, so a three-part
            // message runs each one three times.
            callbacks.Add(action);
            return this as TBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InvokeCallbacks(TRequest request)
        {
            foreach (var callback in callbacks)
            {
                callback(request);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ApplyOptionalParameters(TRequest request)
        {
            // The constructor always sets the collection; the count check lets request types
            // without IParameterHolder pass when no TLVs were added.
            if (optionalParameters != null && optionalParameters.Count > 0)
            {
                IParameterHolder parameterHolder = request as IParameterHolder;

                if (parameterHolder == null) throw new InvalidOperationException(StringTable.GetString(13260) + typeof(TRequest).Name + StringTable.GetString(13290));

                foreach (TLV tlv in optionalParameters)
                {
                    parameterHolder.Parameters.Add(tlv);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected SmppRequestBuilderBase()
        {
            // Runs on every construction, before any field is given a default.
            Bootstrap.Initialize();

            DataCoding = DataCodings.Default;
            optionalParameters = new TLVCollection();
            userDataHeaders = new UserDataHeaderCollection();

            // Default per-part limit used unless MessageInPayload supplies another, with an empty
            // service type alongside it.
            MessagePayloadLength = 140;
            ServiceTypeValue = string.Empty;

            callbacks = new List<Action<TRequest>>();
        }
    }
}
