namespace SegmentLists
{
    using SegmentContracts;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Nothing in this class assigns the list, so GetSegments returns null.
    /// </summary>
    internal class ReadOnlySegmentList : ISegmentSource
    {
        private readonly List<ArraySegment<byte>> _segments;

        public IReadOnlyList<ArraySegment<byte>> GetSegments()
        {
            return this._segments;
        }
    }
}
