namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Maps an information element identifier to its concrete header type; unknown identifiers get
    /// a plain UserDataHeader holding the raw data.
    /// </summary>
    internal class UserDataHeaderFactory
    {
        /// <summary>
        /// Provides UserDataHeader instance concrete implementation 
        /// for specified Information Element Identifier.
        /// </summary>
        /// <param name="iei">IEI type</param>
        /// <param name="data">IE content</param>
        /// <returns>UserDataHeader instance</returns>
        public UserDataHeader Create(InformationElementIdentifiers iei, byte[] data)
        {
            return Create((byte)iei, data);
        }

        /// <summary>
        /// Provides UserDataHeader instance concrete implementation 
        /// for specified Information Element Identifier.
        /// </summary>
        /// <param name="iei">IEI type</param>
        /// <param name="data">IE content</param>
        /// <returns>UserDataHeader instance</returns>
        public UserDataHeader Create(byte iei, byte[] data)
        {
            UserDataHeader header = null;

            switch (iei)
            {
                case (byte)InformationElementIdentifiers.ConcatenatedShortMessages8bit:
                    header = new Headers.ConcatenatedShortMessages8bit();
                    break;
                case (byte)InformationElementIdentifiers.ConcatenatedShortMessages16bit:
                    header = new Headers.ConcatenatedShortMessage16bit();
                    break;
                case (byte)InformationElementIdentifiers.ApplicationPortAddressingScheme16bit:
                    header = new Headers.ApplicationPortAddressingScheme16bit();
                    break;
                default:
                    header = new UserDataHeader();
                    break;
            }
            // Data is set after construction, so each header type must read its fields from Data.
            header.Data = data;
            return header;
        }

    }
}
