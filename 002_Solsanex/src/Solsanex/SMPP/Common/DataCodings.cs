namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// SMPP v3.4 data_coding values (GSM 03.38 data coding scheme).
    /// </summary>
    public enum DataCodings : byte
    {
        /// <summary>SMSC default alphabet (GSM 7-bit)</summary>
        Default = 0x00,
        /// <summary>IA5 (CCITT T.50)/ASCII</summary>
        ASCII = 0x01,
        /// <summary>Latin 1 (ISO-8859-1)</summary>
        Latin1 = 0x03,
        /// <summary>Octet unspecified (8-bit binary)</summary>
        OctetUnspecified = 0x04,
        /// <summary>UCS2 (ISO/IEC-10646)</summary>
        UCS2 = 0x08,
        /// <summary>Default alphabet, message class 0 (flash)</summary>
        Class0FlashMessage = 0x10,
        /// <summary>Default alphabet, message class 1 (ME specific)</summary>
        Class1MEMessage = 0x11,
        /// <summary>Default alphabet, message class 2 (SIM specific)</summary>
        Class2SIMMessage = 0x12,
        /// <summary>Default alphabet, message class 3 (TE specific)</summary>
        Class3TEMessage = 0x13,
        /// <summary>UCS2, message class 0 (flash)</summary>
        Class0FlashMessageUCS2 = 0x18,
        /// <summary>UCS2, message class 1</summary>
        Class1MEMessageUCS2 = 0x19,
        /// <summary>UCS2, message class 2</summary>
        Class2SIMMessageUCS2 = 0x1A,
        /// <summary>UCS2, message class 3</summary>
        Class3TEMessageUCS2 = 0x1B,
        /// <summary>Default alphabet, message class 0 (coding group 1111)</summary>
        Class0 = 0xF0,
        /// <summary>Default alphabet, message class 1</summary>
        Class1 = 0xF1,
        /// <summary>Default alphabet, message class 2</summary>
        Class2 = 0xF2,
        /// <summary>Default alphabet, message class 3</summary>
        Class3 = 0xF3,
        /// <summary>8-bit data, message class 1 (ME specific)</summary>
        Class1ME8Bit = 0xF5,
    }
}
