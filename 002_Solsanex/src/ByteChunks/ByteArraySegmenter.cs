/*
 * Splits one byte array into consecutive views of at most a fixed size without copying bytes. The
 * list is built on the first GetSegments call and cached. NextSegment advances a shared offset, so
 * segments come out in order.
 */
namespace ByteChunks
{
    using SegmentContracts;
    using System;
    using System.Collections.Generic;

    internal class ByteArraySegmenter : ISegmentSource
    {
        private readonly byte[] _data;
        private readonly int _segmentSize;
        private int _offset;
        private List<ArraySegment<byte>> _segments;

        public ByteArraySegmenter(byte[] data, int segmentSize)
        {
            this._offset = 0;
            this._data = data;
            this._segmentSize = segmentSize;
        }

        public IReadOnlyList<ArraySegment<byte>> GetSegments()
        {
            if (this._segments == null)
            {
                this._segments = new List<ArraySegment<byte>>();
                // The first segment is added even when empty, so empty data gives one zero-length
                // segment; 10 bytes at size 4 give counts 4, 4, 2.
                ArraySegment<byte> segment = this.NextSegment();
                do
                {
                    this._segments.Add(segment);
                    segment = this.NextSegment();
                }
                while (segment.Count > 0);
            }
            return this._segments;
        }

        private ArraySegment<byte> NextSegment()
        {
            // A count of zero or less means no bytes remain, or that the segment size is not
            // positive.
            int count = Math.Min(this._segmentSize, this._data.Length - this._offset);
            if (count <= 0)
            {
                return new ArraySegment<byte>(this._data, 0, 0);
            }

            var segment = new ArraySegment<byte>(this._data, this._offset, count);
            this._offset += count;
            return segment;
        }
    }
}
