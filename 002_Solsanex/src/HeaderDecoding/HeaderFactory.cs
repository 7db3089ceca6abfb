/*
 * Turns an information element identifier and its payload into a UserDataHeader object.
 * Identifiers with a dedicated subclass get that type, and any other identifier becomes a generic
 * header tagged with it. The enum overload converts to byte and hands off to the byte overload,
 * which holds the only mapping.
 */
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Headers;
using System.Runtime.CompilerServices;

namespace HeaderDecoding
{
    internal class HeaderFactory
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UserDataHeader CreateHeader(InformationElementIdentifiers iei, object value)
        {
            return CreateHeader((byte)iei, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UserDataHeader CreateHeader(byte iei, object value)
        {
            UserDataHeader header = null;
            // Identifiers without a case fall to default, so an unknown identifier still yields a
            // header instead of failing.
            switch (iei)
            {
                case 0:
                    header = new ConcatenatedShortMessages8bit();
                    break;
                case 5:
                    header = new ApplicationPortAddressingScheme16bit();
                    break;
                case 8:
                    header = new ConcatenatedShortMessage16bit();
                    break;
                case 36:
                    header = new NationalLanguageSingleShift();
                    break;
                case 37:
                    header = new NationalLanguageLockingShift();
                    break;
                default:
                    header = new UserDataHeader((InformationElementIdentifiers)iei, (byte[])value);
                    break;
            }

            // Runs after every branch, so each header, specialised or generic, carries the
            // payload; value must be a byte array or null, since anything else makes the cast
            // throw InvalidCastException.
            header.Data = (byte[])value;
            return header;
        }

    }
}
