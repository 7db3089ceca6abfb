using System;
using System.Collections.Generic;
using bg;

namespace be
{
    /// <summary>
    /// A licence archive: its date and the chunks that follow it.
    /// </summary>
    internal class Archive
    {
        public DateTime Timestamp { get; set; }

        public List<Chunk> Chunks { get; } = new List<Chunk>();

        public IEnumerable<Chunk> eff()
        {
            return Chunks;
        }
    }
}
