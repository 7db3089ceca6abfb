/*
 * Holds a single-shift header element as one byte of Data, exposed as NationalLanguage through
 * Language.
 */
using System;
using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.Headers
{
    public class NationalLanguageSingleShift : UserDataHeader
    {
        public NationalLanguage Language
        {
            // The cast returns whatever byte is stored, even one that matches no defined
            // NationalLanguage member.
            get { return (NationalLanguage)Data[0]; }
            set { Data[0] = (byte)value; }
        }

        public NationalLanguageSingleShift()
        {
            IEI = InformationElementIdentifiers.NationalLanguageSingleShift;
            Data = new Byte[1];
        }

        public NationalLanguageSingleShift(NationalLanguage language): this()
        {      
            Language = language;
        }
    }
}
