/*
 * Returns byte data as a read-only list of ArraySegment views, each covering a range of some
 * array.
 */
using System.Collections.Generic;

namespace SegmentContracts
{
    internal interface ISegmentSource
    {
        [System.Runtime.CompilerServices.SpecialName]
        IReadOnlyList<System.ArraySegment<byte>> GetSegments();
    }
}
