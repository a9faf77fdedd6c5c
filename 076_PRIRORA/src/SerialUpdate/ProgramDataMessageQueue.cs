/*
 * Splits a program image into USB_SEND_FLASH_DATA page messages. A background task builds them,
 * and callers consume them by enumerating the queue. The constructor starts the producer at once.
 * Enumeration blocks until pages arrive and ends after the producer completes adding, or throws
 * once the token is cancelled. Dispose stops both sides and returns unconsumed pooled messages.
 * ProgramDataBlock holds the image bytes and the paging settings.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.SerialUpdate;
using PRIRORA.TempestSerialProtocol;

namespace SerialUpdate
{
    internal sealed class ProgramDataMessageQueue : global::PRIRORA.UtilsLib.DisposableObject,
                                                       IEnumerable<TxMessage>
    {
        private readonly ProgramDataBlock programData;
        private readonly CancellationTokenSource cancelByRequest = new CancellationTokenSource();
        private readonly BlockingCollection<TxMessage> messagesPipe = new BlockingCollection<TxMessage>(new ConcurrentQueue<TxMessage>());

        public ProgramDataMessageQueue(ProgramDataBlock programData)
        {
            this.programData = programData;
            StartWriteMessagesTask();
        }

        private void StartWriteMessagesTask()
        {
            Task.Factory.StartNew(WriteMessages, cancelByRequest.Token);
        }

        private void WriteMessages()
        {
            var offset = 0u;
            var remaining = programData.Length;
            while (remaining > 0)
            {
                var txMessage = CreatePageMessage(ref offset, ref remaining);
                // Dispose marks adding as complete. The producer then cancels the token and stops,
                // which also ends any consumer enumerating with that token.
                if (messagesPipe.IsAddingCompleted)
                {
                    cancelByRequest.Cancel();
                    return;
                }
                messagesPipe.Add(txMessage);
            }
            // Completing adding lets a consuming enumeration finish after the last page instead of
            // waiting forever.
            messagesPipe.CompleteAdding();
        }

        private TxMessage CreatePageMessage(ref uint offset, ref uint remaining)
        {
            // A page holds the lesser of the remaining bytes and MaxPayloadSize. For example, 300
            // bytes with 128 per page gives pages of 128, 128 and 44.
            var sz = remaining < programData.MaxPayloadSize ? remaining : programData.MaxPayloadSize;
            var txMessage = TxMessage.Allocate((byte) CommandRegister.USB_SEND_FLASH_DATA);

            // Each page carries its start offset and size ahead of its data. Offset advances per
            // byte, so the next page starts where this one ended.
            txMessage.AddUInt(offset);
            txMessage.AddUInt(sz);

            for (var i = 0; i < sz; i++)
            {
                txMessage.AddByte(programData.Data[(int) offset]);
                offset++;
                remaining--;
            }
            txMessage.End();
            return txMessage;
        }

        private void ReturnPendingMessages()
        {
            foreach (var txMessage in messagesPipe.GetConsumingEnumerable())
            {
                TxMessage.Return(txMessage);
            }
        }

        public IEnumerator<TxMessage> GetEnumerator()
        {
            // Each message is removed from the queue as it is handed out, so returning consumed
            // messages to the pool falls to the consumer. ReturnPendingMessages covers only those
            // still queued.
            return messagesPipe.GetConsumingEnumerable(cancelByRequest.Token).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Order matters. Cancelling first stops the producer and consumers. CompleteAdding must
        /// come before ReturnPendingMessages, because its consuming enumeration would otherwise
        /// block on an empty queue. The token is disposed last, after everything that uses it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    cancelByRequest.Cancel();
                    messagesPipe.CompleteAdding();
                    ReturnPendingMessages();
                    cancelByRequest.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }

    internal sealed class ProgramDataBlock
    {
        public const uint DefaultPayloadSize = 128;
        public const int InterPageDefaultDelayMilliseconds = 20;
        private readonly byte[] dataArray;
        private readonly uint fileBlockSize;
        private uint maxPayloadSize;
        private int interPageDelayMilliseconds;
        private bool confirmationPageValue;

        public ProgramDataBlock(byte[] dataArray, uint fileBlockSize)
        {
            this.dataArray = dataArray;
            this.fileBlockSize = fileBlockSize;
            MaxPayloadSize = DefaultPayloadSize;
            InterPageDelayMilliseconds = InterPageDefaultDelayMilliseconds;
        }

        public int InterPageDelayMilliseconds
        {
            get
            {
                return interPageDelayMilliseconds;
            }
            set
            {
                interPageDelayMilliseconds = value;
            }
        }

        public bool ConfirmPages
        {
            get
            {
                return confirmationPageValue;
            }
            set
            {
                confirmationPageValue = value;
            }
        }

        public uint FileBlockSize
        {
            get
            {
                return fileBlockSize;
            }
        }

        public byte[] Data
        {
            get
            {
                return dataArray;
            }
        }

        public uint Length
        {
            get
            {
                return (uint) dataArray.Length;
            }
        }

        public uint MaxPayloadSize
        {
            get
            {
                return maxPayloadSize;
            }
            set
            {
                maxPayloadSize = value;
            }
        }

        public uint PageCount
        {
            get
            {
                // Ceiling division: 300 bytes at 128 per page gives (300 + 127) / 128 = 3 pages,
                // and an empty image gives 0.
                return (Length + MaxPayloadSize - 1)/MaxPayloadSize;
            }
        }

        public byte[] Md5Hash
        {
            get
            {
                // Each access hashes the whole array again with a new MD5 instance.
                return MD5.Create().ComputeHash(dataArray);
            }
        }
    }
}
