namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Defines the numbering plan indicator mentioned in SMPP specification v 3.4.
    /// </summary>
    public enum AddressNPI : byte
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0x00,
        /// <summary>
        /// ISDN (E163/E164)
        /// </summary>
        ISDN = 0x01,
        /// <summary>
        /// Data (X.121)
        /// </summary>
        Data = 0x03,
        /// <summary>
        /// Telex (F.69)
        /// </summary>
        Telex = 0x04,
        /// <summary>
        /// Land Mobile (E.212)
        /// </summary>
        LandMobile = 0x06,
        /// <summary>
        /// National
        /// </summary>
        National = 0x08,
        /// <summary>
        /// Private
        /// </summary>
        Private = 0x09,
        /// <summary>
        /// ERMES
        /// </summary>
        ERMES = 0x0A,
        /// <summary>
        /// Internet (IP)
        /// </summary>
        IP = 0x0E,
    }
}
