/*
 * Collects the parts of a concatenated SMPP message in a fixed-size array, places each part by its
 * 1-based sequence number, and joins their short-message bytes into text with a stored encoding.
 * One private lock object guards the array and the timer, which the creator supplies. Callers put
 * parts with PutPart, check HasAllParts, and read GetFullMessage. CompleteParts halts the timer
 * and Dispose releases it.
 */
using System;
using System.Text;
using System.Threading;
using Solsanex.SMPP.PDU;

// ReSharper disable once CheckNamespace
namespace Solsanex.SMPP.Common
{
    public class ComposerItem:IDisposable
    {
        /// <summary>
        /// Supplied by the creator; this class never starts it, it only halts it in CompleteParts
        /// and disposes of it.
        /// </summary>
        private Timer _timer;
        private bool _disposed;
        private readonly object _syncRoot;
        /// <summary>
        /// GetFullMessage reads this to decode every part, so SetEncoding must be called before the
        /// text is read.
        /// </summary>
        private EncodingModels.EncodingPair _encoding;

        public SmppRequest[] Parts { get; private set; }

        internal EncodingModels.EncodingPair GetEncoding()
        {
            return _encoding;
        }

        internal void SetEncoding(EncodingModels.EncodingPair value)
        {
            _encoding = value;
        }

        /// <summary>
        /// The length of the parts array fixes how many parts the message has, and a null slot
        /// counts as a missing part.
        /// </summary>
        internal ComposerItem(Timer timer, SmppRequest[] parts)
        {
            _syncRoot = new object();
            _timer = timer;
            Parts = parts;
        }

        internal void CompleteParts()
        {
            lock (_syncRoot)
            {
                if (_timer != null)
                {
                    // Infinite due time and period stop further callbacks but leave the timer
                    // undisposed.
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }

        public bool HasAllParts()
        {
            lock (_syncRoot)
            {
                SmppRequest[] parts = Parts;
                // An empty parts array gives true.
                for (int i = 0; i < parts.Length; i++)
                {
                    if (parts[i] == null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public void PutPart<TPDU>(TPDU message) where TPDU : SmppRequest, IConcatenation
        {
            lock (_syncRoot)
            {
                SmppRequest[] parts = Parts;
                // Sequence numbers count from 1, so in a three-part message number 3 goes to index
                // 2. Numbers 0 or 4 fall outside the array and the part is dropped without error.
                // A repeated number replaces the earlier part.
                var index = message.Concatenation.SequenceNumber - 1;
                if (index < 0 || index >= parts.Length)
                {
                    return;
                }
                parts[index] = message;
            }
        }

        public string GetFullMessage()
        {
            StringBuilder builder = new StringBuilder();
            lock (_syncRoot)
            {
                SmppRequest[] parts = Parts;
                for (int i = 0; i < parts.Length; i++)
                {
                    SmppRequest part = parts[i];
                    // Missing parts are not skipped: the string table entry is appended in their
                    // place, so the text keeps the slot order.
                    if (part == null)
                    {
                        builder.Append(Localization.StringTable.ejz(6882));
                    }
                    else
                    {
                        // Each part is decoded on its own with the primary encoding and appended
                        // in array order.
                        byte[] bytes = SmppMessageExtension.GetShortMessageBytes(part);
                        builder.Append(GetEncoding().PrimaryEncoding.GetString(bytes));
                    }
                }
            }
            return builder.ToString();
        }

        private void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            // Parts becomes null, so HasAllParts, PutPart and GetFullMessage cannot be used after
            // disposal.
            if (disposing)
            {
                lock (_syncRoot)
                {
                    _timer.Dispose();
                    _timer = null;
                    Parts = null;
                }
            }
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
