/*
 * Runs queued QueueAction delegates on a fixed set of worker threads. EnqueueAction adds an item
 * under a lock and wakes one waiting worker, and each worker runs items in FIFO order until it
 * dequeues a null. Start must run before Shutdown, which enqueues one null per worker.
 */
using System.Collections.Generic;
using System.Threading;

namespace Solsanex.SMPP.Common
{
    internal class ProducerConsumerQueue
    {
        readonly object _locker = new object();
        readonly Queue<QueueAction> _itemQ = new Queue<QueueAction>();
        Thread[] _workers;

        public void Start(int workerCount)
        {
            _workers = new Thread[workerCount];

            for (int i = 0; i < workerCount; i++)
                (_workers[i] = new Thread(Consume)).Start();
        }

        public void Shutdown(bool waitForWorkers)
        {
            foreach (Thread worker in _workers)
                EnqueueAction(null);

            if (waitForWorkers)
                foreach (Thread worker in _workers)
                    worker.Join();
        }

        public void EnqueueAction(QueueAction item)
        {
            lock (_locker)
            {
                _itemQ.Enqueue(item);
                Monitor.Pulse(_locker);
            }
        }

        void Consume()
        {
            while (true)
            {
                QueueAction action;
                lock (_locker)
                {
                    while (_itemQ.Count == 0) Monitor.Wait(_locker);
                    action = _itemQ.Dequeue();
                }

                // A null item is the stop signal and ends only the worker that dequeues it; items
                // queued before it still run.
                if (action == null) return;
                action();
            }
        }
    }
}
