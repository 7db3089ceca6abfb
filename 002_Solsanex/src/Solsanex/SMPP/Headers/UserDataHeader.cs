using System;

namespace Solsanex.SMPP.Headers
{
    public class UserDataHeader
    {
        private InformationElementIdentifiers _iei;
        private byte _ieiValue = byte.MinValue;
        private byte[] _data = null;

        //Default constructor is required for GET/SET implementation
        public UserDataHeader() { }

        public UserDataHeader(InformationElementIdentifiers iei, byte[] data)
        {
            _iei = iei;
            // _ieiValue holds the identifier as a byte; Clone rebuilds the identifier from it.
            _ieiValue = (byte)iei;
            _data = data;
        }


        public InformationElementIdentifiers IEI
        {
            get { return _iei; }
            set
            {
                _iei = value;
                _ieiValue = (byte)value;
            }
        }
        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// Body length only; a body longer than 255 bytes makes Convert.ToByte throw
        /// OverflowException.
        /// </summary>
        public byte Length
        {
            get
            {
                if (_data == null)
                    return 0;
                else
                    return Convert.ToByte(_data.Length);
            }
        }

        //Cloning
        public UserDataHeader Clone()
        {
            // The copy shares the same Data array, so changing a byte in one header changes the
            // other.
            return new UserDataHeader((InformationElementIdentifiers)_ieiValue, _data);
        }

        //Implicit type conversion to Data Array
        public static implicit operator Byte[](UserDataHeader header)
        {
            return Common.SmppWriter.SerializeUserDataHeader(header);
        }
        //Implicit type conversion from Data Array
        public static implicit operator UserDataHeader(Byte[] headerData)
        {
            return Common.SmppReader.ParseUserDataHeader(headerData);
        }
    }
}
