using System;
using System.Diagnostics;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Producer/consumer queue of data items: each enqueued item is handed to the consumer action,
    /// one after another in arrival order, on the queue's own thread.
    /// </summary>
    public class PcDataQueue<T> : PcActionQueue
    {
        private readonly Action<T> m_consumer;

        public PcDataQueue(string name, TraceSource trace, Action<T> consumer, ThreadPriority priority = ThreadPriority.Normal)
            : base(name, trace, priority)
        {
            m_consumer = consumer;
        }

        public void Enqueue(T item)
        {
            EnqueueTask(() => m_consumer(item));
        }
    }
}
