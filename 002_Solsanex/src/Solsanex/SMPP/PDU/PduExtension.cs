/*
 * Helpers that turn PDUs into bytes and back through SmppWriter and SmppReader, number the parts
 * of a split message, and copy PDUs. Every clone method writes the PDUs into a MemoryStream,
 * rewinds it and parses them back, so a copy shares no object with its source.
 * EnsureReferenceNumber changes headers and TLVs in place and returns the same sequence.
 */
namespace Solsanex.SMPP.PDU
{
    using Solsanex.SMPP.Buffers;
    using Solsanex.SMPP.Common;
    using Solsanex.SMPP.Headers;
    using Solsanex.SMPP.Parameters;
    using ParameterContracts;
    using UserDataContracts;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public static class PduExtension
    {
        /// <summary>
        /// Writes one PDU through an SmppWriter into memory and returns the bytes written; the
        /// mapper is passed to the writer unchanged.
        /// </summary>
        public static byte[] Serialize(this SmppPDU pdu, EncodingMapper encodingMapper)
        {
            using (var stream = new MemoryStream())
            using (var writer = new SmppWriter(stream, encodingMapper))
            {
                writer.WritePDU(pdu);
                // ToArray copies the whole stream content whatever the current position, so no
                // rewind is needed here.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Parses the bytes with a new SmppReader; if the parsed PDU is not a TPdu the cast throws
        /// InvalidCastException.
        /// </summary>
        public static TPdu Deserialize<TPdu>(this byte[] data, EncodingMapper mapper) where TPdu : SmppPDU
        {
            var reader = new SmppReader(mapper);
            return (TPdu)reader.ReadPDU(data);
        }

        /// <summary>
        /// Gives every part of a multi-request message one shared reference number, filling only
        /// values still at zero: 8-bit and 16-bit concatenation headers in user data and the SAR
        /// reference-number TLV. The generator is asked on the first value that needs a number, and
        /// that number is reused for the rest.
        /// </summary>
        public static IEnumerable<TRequest> EnsureReferenceNumber<TRequest>(this IEnumerable<TRequest> requests,
            ISequenceGenerator sequenceGenerator) where TRequest : SmppRequest
        {
            // Null or a single request is returned untouched, since one part needs no linking
            // number.
            if (requests == null || requests.Count() <= 1)
                return requests;

            // Zero means not yet drawn. Example: three requests, each with an 8-bit header at 0;
            // the first header draws, say, 7 and all three get 7.
            byte refNumber = 0;

            foreach (var request in requests)
            {
                var userDataHolder = request as IUserDataHolder;
                if (userDataHolder?.UserData?.Headers != null)
                {
                    var msg8 = userDataHolder.UserData.Headers.Of<ConcatenatedShortMessages8bit>();
                    foreach (var msgHeader in msg8)
                    {
                        if (msgHeader.ReferenceNumber == 0)
                        {
                            if (refNumber == 0)
                            {
                                // The generator is only required here, so a call whose parts
                                // already carry numbers works with a null generator.
                                if (sequenceGenerator == null)
                                    throw new ArgumentNullException("sequenceGenerator",
                                        "Не задан объект генерации последовательностей");

                                refNumber = sequenceGenerator.NextReferenceNumber();
                            }

                            msgHeader.ReferenceNumber = refNumber;
                        }
                    }

                    var msg16 = userDataHolder.UserData.Headers.Of<ConcatenatedShortMessage16bit>();
                    foreach (var msgHeader in msg16)
                    {
                        if (msgHeader.ReferenceNumber == 0)
                        {
                            if (refNumber == 0)
                            {
                                if (sequenceGenerator == null)
                                    throw new ArgumentNullException("sequenceGenerator",
                                        $"Not specified sequence generator");

                                refNumber = sequenceGenerator.NextReferenceNumber();
                            }

                            msgHeader.ReferenceNumber = refNumber;
                        }
                    }
                }

                var parameterHolder = request as IParameterHolder;
                if (parameterHolder != null)
                {
                    foreach (var tlv in parameterHolder.Parameters)
                    {
                        if (tlv.TagValue == OptionalTags.SARReferenceNumber)
                        {
                            // A TLV holding any nonzero byte counts as already set and is skipped;
                            // a null or all-zero value is overwritten.
                            if (tlv.Value != null && Array.Exists(tlv.Value, b => b > 0))
                                continue;

                            if (refNumber == 0)
                            {
                                if (sequenceGenerator == null)
                                {
                                    throw new SmppException($"Not specified sequence generator");
                                }

                                refNumber = sequenceGenerator.NextReferenceNumber();
                            }

                            // The byte-sized number is stored as a two-byte unsigned value.
                            tlv.Value = PduWriter.GetBytesUInt16(refNumber);
                        }
                    }
                }
            }
            // The same sequence is returned; the changes live in the request objects themselves.
            return requests;
        }

        /// <summary>
        /// Copies by writing all PDUs into one stream with the default mapper and parsing them back
        /// in order; an empty array gives an empty result.
        /// </summary>
        public static TPdu[] ClonePDU<TPdu>(this TPdu[] array) where TPdu : SmppPDU
        {
            var mapper = EncodingMapper.Default;
            var list = new List<TPdu>();
            using (var ms = new MemoryStream())
            {
                using (var writer = new SmppWriter(ms, mapper))
                {
                    foreach (var pdu in array)
                    {
                        writer.WritePDU(pdu);
                    }
                    // The writer leaves the position at the end, so the stream is rewound before
                    // reading.
                    ms.Position = 0;

                    using (var reader = new SmppStreamReader(ms, mapper, 4096))
                    {
                        // The loop ends only when the reader throws EndOfStreamException; any
                        // other exception reaches the caller.
                        while (true)
                        {
                            try
                            {
                                var pdu = (TPdu)reader.ReadPDU();
                                list.Add(pdu);
                            }
                            catch (EndOfStreamException)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Same write-then-read copy as the array overload, returning a new list rather than the
        /// input.
        /// </summary>
        public static IList<TPdu> ClonePDU<TPdu>(this IList<TPdu> collection) where TPdu : SmppPDU
        {
            var mapper = EncodingMapper.Default;

            var list = new List<TPdu>();
            using (var ms = new MemoryStream())
            {
                using (var writer = new SmppWriter(ms, mapper))
                {
                    foreach (var pdu in collection)
                    {
                        writer.WritePDU(pdu);
                    }
                    ms.Position = 0;

                    using (var reader = new SmppStreamReader(ms, mapper, 4096))
                    {
                        while (true)
                        {
                            try
                            {
                                var pdu = (TPdu)reader.ReadPDU();
                                list.Add(pdu);
                            }
                            catch (EndOfStreamException)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Copies one PDU the same way and reads just one back; the writer gets a null mapper and
        /// the reader is built without one.
        /// </summary>
        public static TPdu ClonePDU<TPdu>(this TPdu pdu) where TPdu : SmppPDU
        {
            using (var ms = new MemoryStream())
            {
                using (var writer = new SmppWriter(ms, null))
                {
                    writer.WritePDU(pdu);
                    ms.Position = 0;

                    using (var reader = new SmppStreamReader(ms, 4096))
                    {
                        return (TPdu)reader.ReadPDU();
                    }
                }
            }
        }
    }
}
