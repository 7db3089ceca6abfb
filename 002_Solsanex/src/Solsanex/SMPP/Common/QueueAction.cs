/*
 * Declares a parameterless delegate type, returning nothing, for queued work.
 */
using System.Net.Sockets;
using Solsanex.SMPP.PDU;
using System.Collections.Concurrent;

namespace Solsanex.SMPP.Common
{
	delegate void QueueAction();
}
