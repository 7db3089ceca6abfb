namespace StatusFlags
{
    /// <summary>
    /// Holds three independent values; each getter returns its type's default until the matching
    /// setter runs.
    /// </summary>
    internal class StatusFlagHolder
    {
        private bool _boolFlag;
        private byte _byteValue;
        private ushort _shortValue;

        public bool GetBoolFlag()
        {
            return this._boolFlag;
        }

        public void SetBoolFlag(bool value)
        {
            this._boolFlag = value;
        }

        public byte GetByteValue()
        {
            return this._byteValue;
        }

        public void SetByteValue(byte value)
        {
            this._byteValue = value;
        }

        public ushort GetShortValue()
        {
            return this._shortValue;
        }

        public void SetShortValue(ushort value)
        {
            this._shortValue = value;
        }
    }
}
