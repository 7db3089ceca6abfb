/*
 * Byte codes naming user data header information elements, covering concatenation, port
 * addressing, formatting, sounds, pictures, animations and national language shifts. The values
 * are sparse: 2, 3 and 27 to 31 have no member, so casting such a byte gives an unnamed enum
 * value.
 */
namespace Solsanex.SMPP.Headers
{
    public enum InformationElementIdentifiers : byte
    {
        ConcatenatedShortMessages8bit = 0,
        SpecialSMSMessageIndication = 1,
        ApplicationPortAddressingScheme8bit = 4,
        ApplicationPortAddressingScheme16bit = 5,
        SMSCControlParameters = 6,
        UDHSourceIndicator = 7,
        ConcatenatedShortMessage16bit = 8,
        WirelessControlMessageProtocol = 9,
        TextFormatting = 10,
        PredefinedSound = 11,
        UserDefinedSound = 12,
        PredefinedAnimation = 13,
        LargeAnimation = 14,
        SmallAnimation = 15,
        LargePicture = 16,
        SmallPicture = 17,
        VariablePicture = 18,
        UserPromptIndicator = 19,
        ExtendedObject = 20,
        ReusedExtendedObject = 21,
        CompressionControl = 22,
        ObjectDistributionIndicator = 23,
        StandardWvgObject = 24,
        CharacterSizeWvgObject = 25,
        ExtendedObjectDataRequestCommand = 26,
        EMailHeader = 32,
        HyperlinkFormatElement = 33,
        ReplyAddressElement = 34,
        EnhancedVoiceMailInformation = 35,
        NationalLanguageSingleShift = 36,
        NationalLanguageLockingShift = 37,
        /// <summary>
        /// Unknown sits at 255, far from the other codes, which end at 37.
        /// </summary>
        Unknown = 255
    }
}
