/*
 * Hands out two independent wrapping counters. Each has its own lock, so reference numbers and
 * sequence numbers can be drawn concurrently without blocking each other.
 */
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
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(_RefSync, ref lockTaken);
                // The reference number is reset before it is pre-incremented, so it runs 1 to 255
                // and is never 0. For example, 255 resets to 0 and the call returns 1.
                if (_refNum == Byte.MaxValue)
                    _refNum = 0;
                return ++_refNum;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(_RefSync);
                }
            }
        }

        public UInt32 NextSequenceNumber()
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(_SeqSync, ref lockTaken);
                // The cap is Int32.MaxValue, not UInt32.MaxValue, so sequence numbers run 1 to
                // 2147483647 and then restart at 1.
                if (_seqNum == (UInt32)Int32.MaxValue)
                    _seqNum = 0;
                return ++_seqNum;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(_SeqSync);
                }
            }
        }
    }
}
