namespace Solsanex.SMPP.Multimedia
{
    using System;

    /// <summary>
    /// Defines class of the message.
    /// </summary>
    [Serializable]
    public enum MMSMessageClass
    {
        /// <summary>
        /// Personal message.
        /// </summary>
        Personal = 0x80,

        /// <summary>
        /// Advertisement.
        /// </summary>
        Advertisement = 0x81,

        /// <summary>
        /// Informational.
        /// </summary>
        Informational = 0x82,

        /// <summary>
        /// Auto.
        /// </summary>
        Auto = 0x83,
    }
}
