/*
 * Streams a firmware image as transmit messages through a producer–consumer queue. The constructor
 * starts a background task that cuts the image into pages no larger than the page size and queues
 * one message per page. Enumeration takes messages as they arrive. Dispose stops production and
 * returns unconsumed messages through TxMessage.Return.
 */
namespace SerialUpdate
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Threading;
    using System.Threading.Tasks;
    using PRIRORA.UtilsLib;
    using PRIRORA.TempestSerialProtocol;

    /// <summary>
    /// Reads the database of firmware source into Tempest message bodies
    /// </summary>
    internal sealed class DatabaseLoader : DisposableObject, IEnumerable<TxMessage>
    {
        private readonly ServerDictionary source;
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private readonly BlockingCollection<TxMessage> messages = new BlockingCollection<TxMessage>(new ConcurrentQueue<TxMessage>());

        public DatabaseLoader(ServerDictionary source)
        {
            this.source = source;
            StartProducer();
        }

        private void StartProducer()
        {
            Task.Factory.StartNew(ProduceMessages, cancellation.Token);
        }

        private void ProduceMessages()
        {
            uint address = 0;
            // Each loop builds one page. SaveProcess must be non-zero, because a zero page size
            // leaves remaining unchanged and the loop never ends.
            uint remaining = source.ReduceDomain;

            while (remaining > 0)
            {
                var message = CreateMessage(ref address, ref remaining);

                // Dispose marks adding complete, and on seeing that the producer stops early
                // instead of queuing more.
                if (messages.IsAddingCompleted)
                {
                    cancellation.Cancel();
                    return;
                }

                messages.Add(message);
            }

            messages.CompleteAdding();
        }

        private TxMessage CreateMessage(ref uint address, ref uint remaining)
        {
            var count = remaining < source.SaveProcess ? remaining : source.SaveProcess;
            var message = TxMessage.Allocate(11);
            // The payload is the start address and byte count, followed by the bytes. A 300-byte
            // image at page size 128 gives messages at addresses 0, 128 and 256 with counts 128,
            // 128 and 44.
            message.AddUInt(address);
            message.AddUInt(count);
            var index = 0;

            while (index < count)
            {
                message.AddByte(source.ProcessTemplate[address]);
                ++index;
                ++address;
                --remaining;
            }

            message.End();
            return message;
        }

        private void ReturnPendingMessages()
        {
            foreach (var message in messages.GetConsumingEnumerable())
            {
                TxMessage.Return(message);
            }
        }

        #region IEnumerable<TxMessage> Members

        /// <summary>
        /// Returns TxMessages complete with command byte and payload, representing the source code.
        /// </summary>
        /// <returns>IEnumerator&lt;TxMessage&gt;</returns>
        public IEnumerator<TxMessage> GetEnumerator()
        {
            // The enumeration blocks until a message arrives and ends once adding is complete and
            // the queue is empty. It throws OperationCanceledException after cancellation, and
            // each message taken is removed from the queue.
            return messages.GetConsumingEnumerable(cancellation.Token).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns TxMessages complete with command byte and payload, representing the source code.
        /// </summary>
        /// <returns>IEnumerator</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    cancellation.Cancel();
                    messages.CompleteAdding();
                    // Adding is already complete, so draining with the non-cancellable enumerable
                    // ends when the queue is empty.
                    ReturnPendingMessages();
                    cancellation.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
