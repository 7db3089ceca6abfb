/*
 * Wraps a one-byte header element whose Language property maps Data[0] to and from
 * NationalLanguage; the language constructor chains to the parameterless one so Data exists first.
 */
using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.Headers
{
    public class NationalLanguageLockingShift : UserDataHeader
    {
        public NationalLanguageLockingShift()
        {
            IEI = InformationElementIdentifiers.NationalLanguageLockingShift;
            Data = new byte[1];
        }

        public NationalLanguageLockingShift(NationalLanguage language) : this()
        {
            Language = language;
        }

        public NationalLanguage Language
        {
            get { return (NationalLanguage)Data[0]; }
            set { Data[0] = (byte)value; }
        }

    }
}
