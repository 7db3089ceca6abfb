namespace Solsanex.SMPP.Builders
{
    /// <summary>
    /// Specifies how to split a long text messages.
    /// </summary>
    public enum ConcatenationType
    {
        /// <summary>
        /// In the user data specification field and is created with an 8bit block of the UDH.
        /// </summary>
        UDH8bit,

        /// <summary>
        /// In the user data specification field and is created with a 16bit block of the UDH.
        /// </summary>
        UDH16bit,

        /// <summary>
        /// In the optional parameters.
        /// </summary>
        SAR,
    }
}
