/*
 * Turns a DirectoryType image into a stream of flash page program messages. A background task
 * started by the constructor cuts the image into pages and queues them, and enumerating the object
 * takes them off the queue as they arrive. Each message is removed when it is enumerated, so the
 * sequence can be consumed only once across all enumerators. Dispose stops production and hands
 * any unsent messages back through TxMessage.Return.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.SerialUpdate;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

namespace SerialUpdate
{
    internal sealed class PageAttribute : DisposableObject, IEnumerable<TxMessage>
    {
        private readonly DirectoryType directory;
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private readonly BlockingCollection<TxMessage> messageQueue = new BlockingCollection<TxMessage>(new ConcurrentQueue<TxMessage>());

        public PageAttribute(DirectoryType directory)
        {
            this.directory = directory;
            StartProducer();
        }

        private void StartProducer()
        {
            Task.Factory.StartNew(ProduceMessages, cancellationTokenSource.Token);
        }

        /// <summary>
        /// Addresses count from zero within the image. With 300 bytes and 128 byte pages, it queues
        /// pages at 0, 128 and 256 holding 128, 128 and 44 bytes, then marks the queue complete so
        /// consumers finish.
        /// </summary>
        private void ProduceMessages()
        {
            uint address = 0,
                 remaining = directory.FreePartition;

            while ( remaining > 0 )
            {
                var message = CreatePageMessage(ref address, ref remaining);

                // Once Dispose has completed adding, the producer cancels and stops instead of
                // adding to a closed queue.
                if(messageQueue.IsAddingCompleted)
                {
                    cancellationTokenSource.Cancel();
                    return;
                }

                messageQueue.Add(message);
            }

            messageQueue.CompleteAdding();
        }

        /// <summary>
        /// Writes the address, the page length and then that many image bytes, and moves both ref
        /// counters on by the page length.
        /// </summary>
        TxMessage CreatePageMessage(ref uint address, ref uint remaining)
        {
            uint pageLength = (remaining < directory.PublishOutline) ? remaining : directory.PublishOutline;

            var txMessage = TxMessage.Allocate(MessageType.DeviceFlashPageProgramCommand);
            txMessage.AddUInt(address);
            txMessage.AddUInt(pageLength);

            for ( int i = 0; i < pageLength; i++ )
            {
                txMessage.AddByte(directory.EditEditor[address]);
                ++address;
                --remaining;
            }
            txMessage.End();
            return txMessage;
        }

        private void ReturnQueuedMessages()
        {
            foreach ( TxMessage chain in messageQueue.GetConsumingEnumerable() )
            {
                TxMessage.Return(chain);
            }
        }

        #region IEnumerable_swed_result

        public IEnumerator<TxMessage> GetEnumerator()
        {
            // The token lets cancellation end a waiting enumeration with an
            // OperationCanceledException instead of leaving it blocked; completing the queue ends
            // it normally.
            return messageQueue.GetConsumingEnumerable(cancellationTokenSource.Token).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion IEnumerable_swed_result

        #region base_IDisposable_implementation

        protected override void Dispose(bool disposing)
        {
            try
            {
                if ( disposing )
                {
                    cancellationTokenSource.Cancel();
                    messageQueue.CompleteAdding(); // Queue no longer accepts new entries
                    ReturnQueuedMessages(); // We need to do this because TxMessages are actively used by the framework
                    cancellationTokenSource.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion base_IDisposable_implementation
    }
}
