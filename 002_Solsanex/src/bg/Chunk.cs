namespace bg
{
    /// <summary>
    /// One signed block of a licence archive, read by BinaryDataReader in the order Count, Payload,
    /// Data. The same layout as 001's LicenseBody (version, data, signature), so efp() is the type
    /// code, efr() the signed record and eft() its signature.
    /// </summary>
    internal class Chunk
    {
        public int Count { get; set; }

        public byte[] Payload { get; set; }

        public byte[] Data { get; set; }

        public int efp()
        {
            return Count;
        }

        public byte[] efr()
        {
            return Payload;
        }

        public byte[] eft()
        {
            return Data;
        }
    }
}
