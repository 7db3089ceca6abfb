/*
 * Holds tasks in a fixed array of concurrent queues, one per stripe, and sends each added task to
 * the stripe named by its task id, with other tasks going to stripe 0. Adds, takes and snapshots
 * all lock the queue array, so count matches the queued tasks. Takes prefer the highest-numbered
 * non-empty stripe, while enumeration reads stripes in ascending order without the lock.
 */
using Scheduling;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
namespace StripedTasks
{
internal class StripedTaskCollection : IProducerConsumerCollection<Task>
{
private readonly ConcurrentQueue<Task>[] queues;
private readonly int stripeCount;
/// <summary>
/// Number of tasks queued across all stripes, which ToArray uses to size its snapshot.
/// </summary>
private int count;
private long takenCount;
[MethodImpl(MethodImplOptions.NoInlining)]
public StripedTaskCollection(int stripes)
{
stripeCount = stripes;
queues = new ConcurrentQueue<Task>[stripeCount];
for (int i = 0; i < stripeCount; i++)
{
queues[i] = new ConcurrentQueue<Task>();
}
}
[MethodImpl(MethodImplOptions.NoInlining)]
public bool TryAdd(Task item)
{
IdentifiedTask identified = item as IdentifiedTask;
// Adds take the same lock as takes and ToArray, so the count always matches the queued items.
lock (queues)
{
if (identified != null)
{
// TaskId must lie in 0 to stripes-1, or the indexing throws before anything is enqueued or
// counted.
queues[identified.TaskId].Enqueue(item);
}
else
{
queues[0].Enqueue(item);
}
Interlocked.Increment(ref count);
}
return true;
}
[MethodImpl(MethodImplOptions.NoInlining)]
public bool TryTake(out Task item)
{
// The lock is taken and released once per stripe, so a task added to a stripe already checked can
// be missed and false returned.
for (int i = queues.Length - 1; i >= 0; i--)
{
bool lockTaken = false;
try
{
// The shared lock on the queue array keeps takes and adds from running alongside ToArray's copy,
// so the snapshot and count agree with each other.
Monitor.Enter(queues, ref lockTaken);
if (queues[i].TryDequeue(out item))
{
Interlocked.Decrement(ref count);
Interlocked.Increment(ref takenCount);
return true;
}
}
finally
{
if (lockTaken)
{
Monitor.Exit(queues);
}
}
}
item = null;
return false;
}
[MethodImpl(MethodImplOptions.NoInlining)]
void ICollection.CopyTo(Array array, int index)
{
// An array that is not a Task array becomes null here and is reported as ArgumentNullException.
this.CopyTo(array as Task[], index);
}
[MethodImpl(MethodImplOptions.NoInlining)]
public void CopyTo(Task[] array, int index)
{
if (array == null)
{
throw new ArgumentNullException();
}
if (index < 0)
{
throw new ArgumentOutOfRangeException();
}
Task[] items = ((IProducerConsumerCollection<Task>)this).ToArray();
// Copies only as many items as fit: with array length 5, index 3 and 4 items, the first 2 are
// written and the rest are dropped.
for (int i = 0; i < array.Length - index && i < items.Length; i++)
{
array[index + i] = items[i];
}
}
[MethodImpl(MethodImplOptions.NoInlining)]
Task[] IProducerConsumerCollection<Task>.ToArray()
{
Task[] result;
bool lockTaken = false;
try
{
Monitor.Enter(queues, ref lockTaken);
// Sized from count, which adds and takes change only under this lock.
result = new Task[count];
int offset = 0;
for (int i = 0; i < queues.Length; i++)
{
ConcurrentQueue<Task> queue = queues[i];
if (queue.Count > 0)
{
queue.CopyTo(result, offset);
// No queue can change while the lock is held, so Count matches what CopyTo just wrote; with stripe
// counts 2, 0 and 1 the copies start at offsets 0 and 2.
offset += queue.Count;
}
}
}
finally
{
if (lockTaken)
{
Monitor.Exit(queues);
}
}
return result;
}
[MethodImpl(MethodImplOptions.NoInlining)]
IEnumerator IEnumerable.GetEnumerator()
{
for (int i = 0; i < stripeCount; i++)
{
foreach (Task task in queues[i])
{
yield return task;
}
}
}
[MethodImpl(MethodImplOptions.NoInlining)]
IEnumerator<Task> IEnumerable<Task>.GetEnumerator()
{
for (int i = 0; i < stripeCount; i++)
{
foreach (Task task in queues[i])
{
yield return task;
}
}
}
int ICollection.Count
{
[MethodImpl(MethodImplOptions.NoInlining)]
get
{
return count;
}
}
bool ICollection.IsSynchronized
{
[MethodImpl(MethodImplOptions.NoInlining)]
get
{
// Both synchronisation members throw, so callers cannot lock on this collection through
// ICollection.
throw new NotSupportedException();
}
}
object ICollection.SyncRoot
{
[MethodImpl(MethodImplOptions.NoInlining)]
get
{
throw new NotSupportedException();
}
}
}
}
