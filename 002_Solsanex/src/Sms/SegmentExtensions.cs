using System;

namespace Sms
{
    internal static class SegmentExtensions
    {
        /// <summary>
        /// Copies the bytes of the segment into a new array.
        /// </summary>
        internal static byte[] ToByteArray(this ArraySegment<byte> segment)
        {
            var result = new byte[segment.Count];
            Buffer.BlockCopy(segment.Array, segment.Offset, result, 0, segment.Count);
            return result;
        }
    }
}
