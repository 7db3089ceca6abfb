namespace SegmentLists
{
    using SegmentContracts;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The list stays empty: a message with neither text nor data has no segments.
    /// </summary>
    internal class ReadOnlySegmentList : ISegmentSource
    {
        private readonly List<ArraySegment<byte>> _segments = new List<ArraySegment<byte>>();

        public IReadOnlyList<ArraySegment<byte>> GetSegments()
        {
            return this._segments;
        }
    }
}
