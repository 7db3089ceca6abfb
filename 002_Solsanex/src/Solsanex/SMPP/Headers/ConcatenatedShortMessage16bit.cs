/*
 * Exposes a 16-bit concatenation header element as typed fields over a 4-byte Data array; each
 * property reads or writes a fixed offset, so changes land in Data directly.
 */
using System;
using Solsanex.SMPP.Buffers;
using Serialization;

namespace Solsanex.SMPP.Headers
{
    //TP-User-Data-Header-length (UDHL) = 06,  IEI = 08, IEI-length = 04
    public class ConcatenatedShortMessage16bit : UserDataHeader
    {
        /// <summary>
        /// Spans bytes 0 and 1, leaving Total and SequenceNumber at offsets 2 and 3.
        /// </summary>
        public UInt16 ReferenceNumber
        {
            get { return BinaryBufferReader.ReadUInt16At(Data, 0); }
            set { PduWriter.PutUInt16(value, Data, 0); }
        }

        public Byte Total
        {
            get { return Data[2]; }
            set { Data[2] = value; }
        }

        public Byte SequenceNumber
        {
            get { return Data[3]; }
            set { Data[3] = value; }
        }


        public ConcatenatedShortMessage16bit()
        {
            IEI = InformationElementIdentifiers.ConcatenatedShortMessage16bit;
            Data = new Byte[4];
        }
    }
}
