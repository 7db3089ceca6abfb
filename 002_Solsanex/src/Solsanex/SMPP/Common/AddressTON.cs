namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Defines the type of number mentioned in SMPP specification v 3.4.
    /// </summary>
    public enum AddressTON : byte
    {
        /// <summary>
        /// Unknown 
        /// </summary>
        Unknown = 0x00,
        /// <summary>
        /// International 
        /// </summary>
        International = 0x01,
        /// <summary>
        /// National 
        /// </summary>
        National = 0x02,
        /// <summary>
        /// Network Specific 
        /// </summary>
        NetworkSpecific = 0x03,
        /// <summary>
        /// Subscriber Number  
        /// </summary>
        SubscriberNumber = 0x04,
        /// <summary>
        /// Alphanumeric  
        /// </summary>
        Alphanumeric = 0x05,
        /// <summary>
        /// Abbreviated  
        /// </summary>
        Abbreviated = 0x06,
    }
}
