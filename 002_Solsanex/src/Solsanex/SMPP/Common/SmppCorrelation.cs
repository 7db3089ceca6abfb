/*
 * Matches SMPP responses to requests by sequence number using three maps: a wait event per
 * sequence, the response received for it, and requests still awaiting a response.
 * StartRequestProcessing registers a request, after which a caller can block on the event from
 * GetResponseWait. SetResponse stores an arriving PDU and signals the event only if that sequence
 * was registered, and GetResponse then reads the stored PDU. RemoveResponseWait disposes the event
 * and drops the stored response, while SetAllResponses wakes every waiter at once. The response
 * map is guarded by the events' lock, and the two locks are taken one after the other, never
 * nested.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP.Common
{
    internal class SmppCorrelation
    {
        private readonly SortedDictionary<UInt32, ManualResetEvent> _responseEvents = new SortedDictionary<uint, ManualResetEvent>();
        private readonly SortedDictionary<UInt32, SmppPDU> _responsePackets = new SortedDictionary<uint, SmppPDU>();
        private readonly SortedDictionary<UInt32, SmppPDU> _pduWithoutResponse = new SortedDictionary<uint, SmppPDU>();

        private bool _disposed=false;

        internal void StartRequestProcessing(SmppPDU pdu)
        {
            if (pdu is IRequest)
            {
                lock (_pduWithoutResponse)
                {
                    // A reused sequence number replaces the older request instead of throwing, as
                    // Add would on a duplicate key.
                    if (_pduWithoutResponse.ContainsKey(pdu.Sequence))
                    {
                        _pduWithoutResponse[pdu.Sequence] = pdu;
                    }
                    else
                    {
                        _pduWithoutResponse.Add(pdu.Sequence, pdu);
                    }
                }

                lock (_responseEvents)
                {
                    ManualResetEvent evt = null;
                    // An existing event for the sequence is reset, so a signal left from an
                    // earlier exchange does not wake the new waiter.
                    if (_responseEvents.ContainsKey(pdu.Sequence))
                    {
                        evt = _responseEvents[pdu.Sequence];
                        evt.Reset();
                    }
                    else
                    {
                        evt = new ManualResetEvent(false);
                        _responseEvents.Add(pdu.Sequence, evt);
                    }
                }
            }
        }
        /// <summary>
        /// Gets the response packet wait handle by packet
        /// </summary>
        /// <param name="pdu">Packet object</param>
        /// <returns>WaitHandle object</returns>
        internal ManualResetEvent GetResponseWait(SmppPDU pdu)
        {
            lock (_responseEvents)
            {
                ManualResetEvent evt = null;
                if (_responseEvents.TryGetValue(pdu.Sequence, out evt))
                {
                    return evt;
                }
            }

            // Without a registration, a fresh unsignaled event is returned; no other code holds
            // it, so a wait on it can end only by timeout.
            return new ManualResetEvent(false);
        }

        /// <summary>
        /// Sets the specified response.
        /// </summary>
        /// <param name="pdu">The response.</param>
        internal void SetResponse(SmppPDU pdu)
        {
            if (pdu == null) return;

            lock (_responseEvents)
            {
                // A PDU whose sequence has no registered event is dropped here: it is neither
                // stored nor signaled.
                if (_responseEvents.ContainsKey(pdu.Sequence))
                {
                    if (_responsePackets.ContainsKey(pdu.Sequence))
                    {
                        _responsePackets[pdu.Sequence] = pdu;
                    }
                    else
                    {
                        _responsePackets.Add(pdu.Sequence, pdu);
                    }

                    // The packet is stored before Set, so a woken waiter finds it with
                    // GetResponse.
                    _responseEvents[pdu.Sequence].Set();
                }
            }

            // Only responses clear the outstanding request, so GetRequestForResponse must be
            // called before SetResponse for that sequence, or it returns null.
            if (pdu is IResponse)
            {
                lock (_pduWithoutResponse)
                {
                    if (_pduWithoutResponse.ContainsKey(pdu.Sequence))
                    {
                        _pduWithoutResponse.Remove(pdu.Sequence);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the pdu with specified sequence.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <returns>Response PDU</returns>
        internal SmppPDU GetResponse(UInt32 sequence)
        {
            SmppPDU pdu = null;
            lock (_responseEvents)
            {
                if (_responsePackets.ContainsKey(sequence))
                {
                    pdu = _responsePackets[sequence];
                }
            }

            return pdu;
        }

        /// <summary>
        /// Removes the response wait for given sequence.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        internal void RemoveResponseWait(UInt32 sequence)
        {
            lock (_responseEvents)
            {
                if (_responseEvents.ContainsKey(sequence))
                {
                    // Disposing releases the event handle, so a waiter still holding this event
                    // must not use it afterwards.
                    _responseEvents[sequence].Dispose();
                    _responseEvents.Remove(sequence);
                }
                if (_responsePackets.ContainsKey(sequence))
                {
                    _responsePackets.Remove(sequence);
                }
            }
        }

        /// <summary>
        /// Wakes all waiters and forgets their events without storing responses, so a woken
        /// waiter's GetResponse yields null unless a response had already arrived.
        /// </summary>
        internal void SetAllResponses()
        {
            lock (_responseEvents)
            {
                foreach (UInt32 sequence in _responseEvents.Keys)
                {
                    _responseEvents[sequence].Set();
                }

                _responseEvents.Clear();
            }
        }

        /// <summary>
        /// Returns request with the specified sequence
        /// </summary>
        /// <typeparam name="TRequest">The type of the request.</typeparam>
        /// <param name="pdu">The pdu.</param>
        /// <returns></returns>
        internal TRequest GetRequestForResponse<TRequest>(SmppPDU pdu) where TRequest : class
        {
            lock (_pduWithoutResponse)
            {
                // The request stays recorded, and the cast gives null if it is not a TRequest.
                if (_pduWithoutResponse.ContainsKey(pdu.Sequence))
                {
                    return _pduWithoutResponse[pdu.Sequence] as TRequest;
                }
            }

            return null;
        }
    }
}
