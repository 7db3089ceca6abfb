using System;

namespace Solsanex.SMPP.Common
{
    public class SequenceGenerator : ISequenceGenerator
    {
        readonly object _SeqSync;
        readonly object _RefSync;
        UInt32 _seqNum;
        Byte _refNum;

        public SequenceGenerator()
        {
            _SeqSync = new object();
            _RefSync = new object();
        }

        public Byte NextReferenceNumber()
        {
            bool noLocked = false;
            object sync = _RefSync;
            Byte rv;
            try
            {
                System.Threading.Monitor.Enter(sync, ref noLocked);
                // Wraps after 255 so the value stays within 1..255 and zero is never handed out.
                if (_refNum == Byte.MaxValue)
                    _refNum = 0;
                rv = ++_refNum;
                return rv;
            }
            finally
            {
                if (noLocked)
                {
                    System.Threading.Monitor.Exit(sync);
                }
            }
        }

        public UInt32 NextSequenceNumber()
        {
            bool noLocked = false;
            object sync = _SeqSync;
            UInt32 rv;
            try
            {
                System.Threading.Monitor.Enter(sync, ref noLocked);
                // Wraps at Int32.MaxValue rather than UInt32.MaxValue, so values stay within
                // 1..2147483647 and zero is never returned.
                if (_seqNum == (UInt32)Int32.MaxValue)
                    _seqNum = 0;
                rv = ++_seqNum;
                return rv;
            }
            finally
            {
                if (noLocked)
                {
                    System.Threading.Monitor.Exit(sync);
                }
            }
        }
    }
}
