using System;
using System.Collections.Generic;
using System.Globalization;
using EncodingModels;
using StatusFlags;
using Solsanex.SMPP.Encodings;
using SegmentContracts;

namespace App.Messaging
{
    /// <summary>
    /// Splits encoded message text into segments that fit the maximum segment size.
    /// </summary>
    internal class MessageSegmenter : ISegmentSource
    {
        /// <summary>
        /// PackedEncoding sizes each segment against the byte limit, while PrimaryEncoding sizes
        /// the bytes actually taken from the buffer.
        /// </summary>
        private readonly EncodingPair encodingPair;
        private int charPosition;
        private int boundaryIndex;
        private int byteOffset;
        private readonly byte paddingBits;
        private readonly ushort maxSegmentBytes;
        private readonly char[] chars;
        private readonly int[] boundaries;
        private readonly double maxSegmentChars;
        private readonly byte[] buffer;
        /// <summary>
        /// Filled on the first call to GetSegments and returned unchanged on later calls, because
        /// the cursor fields only move forward.
        /// </summary>
        private List<ArraySegment<byte>> segments;

        /// <summary>
        /// options: ConcatenateInHeader = concatenation in the user data header (no SAR),
        /// HeadersLength = length of the headers that travel in each part, with the UDHL octet,
        /// MessageLength = octets of one message. When the text must be split without SAR, the
        /// concatenation element (5 octets, and the UDHL octet when there is no other header) comes
        /// off each part as well.
        /// </summary>
        public MessageSegmenter(string text, EncodingPair encodingPair, StatusFlagHolder options)
        {
            this.encodingPair = encodingPair;
            chars = text.ToCharArray();
            boundaries = StringInfo.ParseCombiningCharacters(text);

            int headersLength = options.GetHeadersLength();
            int maxBytes = options.GetMessageLength() - headersLength;
            int totalBytes = encodingPair.PackedEncoding.GetByteCount(chars);
            if (options.GetConcatenateInHeader() && totalBytes > maxBytes)
            {
                maxBytes -= headersLength == 0 ? 6 : 5;
                headersLength += headersLength == 0 ? 6 : 5;
            }
            maxSegmentBytes = (ushort)maxBytes;
            maxSegmentChars = totalBytes == 0 ? maxBytes : maxBytes * (double)chars.Length / totalBytes;

            // Fill bits put the first septet after the header on a septet boundary.
            paddingBits = (byte)(headersLength == 0 ? 0 : (7 - headersLength * 8 % 7) % 7);
            buffer = new byte[encodingPair.PrimaryEncoding.GetMaxByteCount(chars.Length)];
        }

        /// <summary>
        /// Returns all segments of the message.
        /// </summary>
        public IReadOnlyList<ArraySegment<byte>> GetSegments()
        {
            if (segments == null)
            {
                segments = new List<ArraySegment<byte>>();
                // The first segment is added even when it is empty, so an empty message still
                // yields one zero-length segment.
                ArraySegment<byte> segment = NextSegment();
                do
                {
                    segments.Add(segment);
                    segment = NextSegment();
                } while (segment.Count > 0);
            }

            return segments;
        }

        private int GetElementLength(int index)
        {
            int start = boundaries[index];
            if (index < boundaries.Length - 1)
                return boundaries[index + 1] - start;

            return chars.Length - start;
        }

        private ArraySegment<byte> NextSegment()
        {
            if (charPosition >= chars.Length)
                return new ArraySegment<byte>(buffer, 0, 0);

            System.Text.Encoding packedEncoding = encodingPair.PackedEncoding;
            System.Text.Encoding primaryEncoding = encodingPair.PrimaryEncoding;

            int start = charPosition;
            int index = boundaryIndex;
            int elementStart = 0;
            int elementLength = 0;
            int charCount = 0;

            while (index < boundaries.Length)
            {
                elementStart = boundaries[index];
                elementLength = GetElementLength(index);
                charCount += elementLength;

                // Stops at the first element whose end lies past the character limit, but that
                // element is still counted, so the byte checks below trim or extend the segment.
                if (elementStart + elementLength - start > maxSegmentChars)
                    break;

                // The last element has no next boundary, so the scan stops here instead of running
                // past the array.
                if (index == boundaries.Length - 1)
                    break;

                index++;
            }

            int byteCount = packedEncoding.GetByteCount(chars, start, charCount);
            if (byteCount > maxSegmentBytes)
            {
                // Drops whole elements from the end until the packed size fits, so an element is
                // never split across segments.
                while (byteCount > maxSegmentBytes)
                {
                    charCount -= elementLength;
                    index--;
                    elementLength = elementStart - boundaries[index];
                    elementStart = boundaries[index];
                    byteCount = packedEncoding.GetByteCount(chars, start, charCount);
                }
            }
            else if (byteCount < maxSegmentBytes)
            {
                // Adds whole elements while the packed size is under the limit. The element that
                // crosses the limit is taken out again.
                while (byteCount < maxSegmentBytes)
                {
                    index++;
                    if (index >= boundaries.Length)
                        break;

                    elementStart = boundaries[index];
                    if (index < boundaries.Length - 1)
                        elementLength = boundaries[index + 1] - elementStart;
                    else
                        elementLength = chars.Length - elementStart;

                    charCount += elementLength;
                    byteCount = packedEncoding.GetByteCount(chars, start, charCount);
                }

                if (byteCount > maxSegmentBytes)
                {
                    charCount -= elementLength;
                    index--;
                }
            }

            // The next call resumes at the element after the last one taken, and charPosition
            // advances by the same characters.
            boundaryIndex = index + 1;
            charPosition += charCount;

            // Each segment is encoded on its own, so a packed segment starts on an octet.
            int segmentLength = primaryEncoding.GetBytes(chars, start, charCount, buffer, byteOffset);
            ArraySegment<byte> segment = new ArraySegment<byte>(buffer, byteOffset, segmentLength);

            // Applies the padding bits to each GSM packed segment on its own; they can take one
            // octet more than the septets alone.
            if (paddingBits > 0 && encodingPair.PrimaryEncoding is GSMPackedEncoding)
            {
                segmentLength = (((GSMPackedEncoding)primaryEncoding).ToSeptets(chars, start, charCount).Count * 7 + paddingBits + 7) / 8;
                segment = new ArraySegment<byte>(buffer, byteOffset, segmentLength);
                GSMPackedEncoding.brp(paddingBits, segment);
            }

            // Segments are laid out back to back in the shared buffer.
            byteOffset += segmentLength;
            return segment;
        }
    }
}
