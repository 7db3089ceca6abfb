using System;
using Solsanex.SMPP.Buffers;
using Serialization;

namespace Solsanex.SMPP.Headers
{
    //TP-User-Data-Header-length (UDHL) = 06,  IEI = 05, IEI-length = 04
    public partial class ApplicationPortAddressingScheme16bit : UserDataHeader
    {
        public ApplicationPortAddressingScheme16bit()
        {
            IEI = InformationElementIdentifiers.ApplicationPortAddressingScheme16bit;
            // Two 16-bit ports fill four bytes: the destination port at offset 0 and the
            // originator port at offset 2.
            Data = new byte[4];
        }

        /// <summary>
        /// Chains to the parameterless constructor, which must allocate Data before the port
        /// setters write into it.
        /// </summary>
        public ApplicationPortAddressingScheme16bit(ushort destPort, ushort origPort) : this()
        {
            DestinationPort = destPort;
            OriginatorPort = origPort;
        }

        public UInt16 DestinationPort
        {
            // Destination port occupies bytes 0-1 and originator port bytes 2-3 of the four-byte
            // element body.
            get { return BinaryBufferReader.ReadUInt16At(Data, 0); }
            set { PduWriter.PutUInt16(value, Data, 0); }
        }
        public UInt16 OriginatorPort
        {
            get { return BinaryBufferReader.ReadUInt16At(Data, 2); }
            set { PduWriter.PutUInt16(value, Data, 2); }
        }
    }
}
