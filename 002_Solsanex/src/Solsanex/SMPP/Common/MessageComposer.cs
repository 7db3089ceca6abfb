/*
 * Reassembles concatenated SMPP message segments into whole messages and reports them through two
 * events. Segments are grouped by a key built from their addresses and concatenation reference
 * number, and the groups live in a dictionary that every method guards by locking the dictionary
 * itself. Each new group gets a one-shot timer: if all parts arrive first, the group is removed
 * and evFullMessageReceived is raised, otherwise the timer removes it and raises
 * evFullMessageTimeout with what was gathered. Messages without concatenation data are reported at
 * once as one-part messages. Completion, timeout and GetFullMessage all remove a group through
 * DeleteItem, so only the first of them to run finds it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Solsanex.SMPP.Logging;
using Solsanex.SMPP.PDU;
using System.Linq;
using SourceAddressContracts;
using DestinationAddressContracts;
using DestinationListContracts;

namespace Solsanex.SMPP.Common
{
    public class MessageComposer
    {
        /// <summary>
        /// Таймаут по умолчанию
        /// </summary>
        private TimeSpan _timeout;

        /// <summary>
        /// Таймаут по умолчанию
        /// </summary>
        public TimeSpan Timeout
        {
            get => _timeout;
            set
            {
                // A new value only affects groups created afterwards, because AddMessage reads
                // Timeout when it starts each group's timer.
                _timeout = value;
            }
        }

        /// <summary>
        /// Сообщения, которые мы ждем, когда сработает таймаут
        /// </summary>
        private readonly Dictionary<string, ComposerItem> parts;

        /// <summary>
        /// Логи
        /// </summary>
        private readonly ILog log;

        /// <summary>
        /// Raised both for reassembled groups and for messages that never had concatenation data.
        /// </summary>
        public event MessageEventHandler evFullMessageReceived;
        public event MessageEventHandler evFullMessageTimeout;

        public MessageComposer()
        {
            parts = new Dictionary<string, ComposerItem>();
            // Groups that do not complete within 60 seconds are reported through
            // evFullMessageTimeout unless the value is changed.
            Timeout = TimeSpan.FromSeconds(60);
            log = LogManager.GetLogger("Composer");
        }

        /// <summary>
        /// Function adds incomplete SMS message to composer.
        /// Собирает частичные смски в полноценное сообщение
        /// </summary>
        /// <param name="message">Incomplete SMS part</param>
        public void AddMessage<TSmppMessage>(TSmppMessage message) where TSmppMessage: SmppRequest, IConcatenation
        {
            if (message.Concatenation != null)
            {
                var partKey = getPartKey(message);

                ComposerItem item;

                // Only the lookup and insert are locked; PutPart and HasAllParts run outside the
                // lock on the shared item.
                lock (parts)
                {
                    if (!parts.TryGetValue(partKey, out item))
                    {
                        // A period of -1 ms makes the timer fire once, Timeout after the group is
                        // created. The part array is sized by Total, so Total 3 gives three slots.
                        // The encoding is taken from whichever segment arrives first.
                        item = new ComposerItem(new Timer(o => MessageTimeout(partKey), null, Timeout, TimeSpan.FromMilliseconds(-1)), new SmppRequest[message.Concatenation.Total]);
                        item.SetEncoding(SmppMessageExtension.CreateEncoding(message));
                        parts.Add(partKey, item);
                    }
                }

                item.PutPart(message);

                // If two final segments finish at once, both may reach MessageAssembled, but
                // DeleteItem lets only one of them raise the event.
                if (item.HasAllParts())
                {
                    MessageAssembled(partKey);
                }
            }
            else
            {
                DeliverSingleMessage(message);
            }
        }

        /// <summary>
        /// Рассчитать ключ
        /// </summary>
        private string getPartKey<T>(T message) where T: SmppRequest
        {
            var concatenation = (message as IConcatenation)?.Concatenation;

            // A null key makes IsLastSegment return true and GetFullMessage fall back to decoding
            // the single segment.
            if (concatenation == null)
                return null;

            var key = new StringBuilder();

            // With source "100", destination "200" and reference 7 the key becomes "100-200-7".
            if (message is ISourceAddressHolder)
            {
                key.Append((message as ISourceAddressHolder).SourceAddress);
                key.Append("-");
            }
            if (message is IDestinationAddressHolder)
            {
                key.Append((message as IDestinationAddressHolder).DestinationAddress);
                key.Append("-");

            }
            if (message is IDestinationAddressesHolder)
            {
                foreach (var address in (message as IDestinationAddressesHolder).DestinationAddresses)
                {
                    key.Append(address.Address);
                    key.Append("|");
                }

                // Drops the trailing "|", so addresses "a" and "b" give "a|b-".
                key.Remove(key.Length - 1, 1);
                key.Append("-");
            }

            key.Append(concatenation.ReferenceNumber);

            return key.ToString();
        }

        /// <summary>
        /// Получить текст сообщения в его кодировке
        /// </summary>
        private string GetMessageText<T>(T message) where T : SmppRequest
        {
            var buffer = SmppMessageExtension.GetShortMessageBytes(message);

            var encodings = SmppMessageExtension.CreateEncoding(message);

            // Decodes the raw short message bytes of this one request only.
            return encodings.PrimaryEncoding.GetString(buffer);
        }


        public IEnumerable<ComposerItem> Items
        {
            get
            {
                lock (parts)
                {
                    // Returns a copy so callers can enumerate it without holding the lock.
                    return parts.Values.ToArray();
                }
            }
        }

        /// <summary>
        /// Очистка
        /// </summary>
        public void  Clear()
        {
            lock (parts)
            {
                // Groups are dropped without events or disposal; a timer that fires later finds no
                // group and raises nothing.
                parts.Clear();
            }
        }


        public bool IsLastSegment<TSmppMessage>(TSmppMessage message) where TSmppMessage: SmppRequest, IConcatenation
        {
            var key = getPartKey(message);

            if (key == null)
                return true;

            lock (parts)
            {
                ComposerItem item;

                // A group that was never started or was already removed counts as not complete.
                if (!parts.TryGetValue(key, out item))
                    return false;

                return item.HasAllParts();

            }
        }


        /// <summary>
        /// Если собирает не собирается, то берем сырое сообщение
        /// </summary>
        public string GetFullMessage<TSmppMessage>(TSmppMessage message) where TSmppMessage: SmppRequest, IConcatenation
        {
            var partKey = getPartKey(message);

            lock (parts) //wait for async method MessageTimeout
            {
                ComposerItem item; 

                if (partKey != null && parts.TryGetValue(partKey, out item))
                {
                    // The text may be partial when not all segments have arrived.
                    var msg = item.GetFullMessage();

                    if (item.HasAllParts()) 
                    { 
                        // The lock on parts is already held here; DeleteItem takes it again, which
                        // the same thread is allowed to do.
                        DeleteItem(partKey, out item); 
                        item.Dispose(); 
                    } //Delete an item if it is completely restored.

                    return msg;
                }
                else
                {
                    // Used when the message carries no concatenation data or its group is already
                    // gone.
                    return GetMessageText(message);
                }
            }
        }

        /// <summary>
        /// Emulate delivery of normal SMS message.
        /// </summary>
        private void DeliverSingleMessage<T>(T request) where T: SmppRequest, IConcatenation
        {
            try
            {
                var handler = evFullMessageReceived;

                if (handler != null)
                {
                    var msg = GetMessageText(request);

                    // Emuate restored message.
                    handler(this, new MessageEventHandlerArgs(msg, new SmppRequest[] { request }));
                }

            }
            catch (Exception e)
            {
                log.Error(e, "Error took place when generating the normal message delivery event.");
            }
        }



        private void MessageAssembled(string key)
        {
            try
            {
                var handler = evFullMessageReceived;

                // With no handler attached the complete group stays in the dictionary until its
                // timer or GetFullMessage removes it.
                if (handler != null)
                {
                    ComposerItem item;

                    //look for an item in dictionary

                    if (DeleteItem(key, out item))
                    {
                        item.CompleteParts();

                        handler(this, new MessageEventHandlerArgs(item.GetFullMessage(), item.Parts));
                        item.Dispose();
                    }
                }

            }
            catch (Exception e)
            {
                log.Error(e, "Error took place when generating the normal message delivery event.");
            }
        }

        private void MessageTimeout(string key)
        {
            try
            {
                var handler = evFullMessageTimeout;

                // Unlike MessageAssembled, the group is removed and disposed even when no timeout
                // handler is attached.
                if (DeleteItem(key, out var item))
                {
                    if (handler != null)
                        handler(this, new MessageEventHandlerArgs(item.GetFullMessage(), item.Parts));
                    item.Dispose();
                }

            }
            catch (Exception e)
            {
                log.Error(e, "Error took place when generating the restored message delivery event.");
            }
        }

        /// <summary>
        /// Returns true only for the call that actually removed the key, which is what keeps each
        /// group from being reported twice.
        /// </summary>
        private bool DeleteItem(string key, out ComposerItem item)
        {
            item = null;

            bool deleted = false;

            lock (parts)
            {
                deleted = parts.TryGetValue(key, out item);

                if (deleted)
                    parts.Remove(key);
            }

            return deleted;
        }

    }
}
