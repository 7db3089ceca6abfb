/*
 * Wraps a 3-byte concatenation header element whose properties read and write Data[0] to Data[2]
 * in place.
 */
using System;

namespace Solsanex.SMPP.Headers
{
    //TP-User-Data-Header-length (UDHL) = 05,  IEI = 00, IEI-length = 03
    public class ConcatenatedShortMessages8bit : UserDataHeader
    {
        public Byte ReferenceNumber
        {
            get { return Data[0]; }
            set { Data[0] = value; }
        }

        public Byte Total
        {
            get { return Data[1]; }
            set { Data[1] = value; }
        }

        public Byte SequenceNumber
        {
            get { return Data[2]; }
            set { Data[2] = value; }
        }

        public ConcatenatedShortMessages8bit()
        {
            IEI = InformationElementIdentifiers.ConcatenatedShortMessages8bit;
            Data = new Byte[3];
        }

        /// <summary>
        /// Chains to the parameterless constructor so Data exists before the three setters write;
        /// values are stored as given, with no check that sequence lies within total.
        /// </summary>
        public ConcatenatedShortMessages8bit(byte referenceNumber, byte total, byte sequence)
            : this()
        {
            ReferenceNumber = referenceNumber;
            Total = total;
            SequenceNumber = sequence;
        }
    }
}
