/*
 * Builds outgoing meter commands in pooled 1024-byte buffers. Allocate starts a frame with the
 * start byte, the command code and a zero byte, while AllocateRaw copies caller bytes unchanged.
 * Every message should go back through Return, which counts outstanding messages and traces when
 * the count exceeds 16 or drops below zero.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.TempestSerialProtocol
{
    /// <summary>
    /// This isn't a traditional SCADA packet since the Tempest meter protocol
    /// has no source or destination addresses, it simply replies to commands.
    /// The payload holds the command to the meter.
    /// </summary>
    public sealed class TxMessage : SerialFramework.TxMessage
    {
        private const Int32 bufferSize = 1024;

        public TxMessage() : base(bufferSize, true) { }

        /// <summary>
        /// The receiving side discards bytes until it reads this value, so each frame built by
        /// Allocate begins with it.
        /// </summary>
        public const int StartCode = 255;

        private static int allocatedCount = 0;
        static private readonly SeverityTraceSource traceSource = new SeverityTraceSource("TxMessage");
        static readonly private MemoryPool<TxMessage> pool = new MemoryPool<TxMessage>(true);

        static public TxMessage Allocate(Byte code)
        {
            System.Threading.Interlocked.Increment(ref allocatedCount);
            TxMessage message = pool.Get();
            message.AddByte((byte)StartCode);
            message.AddByte(code);
            message.AddByte(0);
            return message;
        }

        /// <summary>
        /// Adds no start byte or code of its own; allData is copied byte for byte, so the caller
        /// supplies the whole frame.
        /// </summary>
        static public TxMessage AllocateRaw(byte[] allData)
        {
            System.Threading.Interlocked.Increment(ref allocatedCount);
            TxMessage message = pool.Get();
            for (int i = 0; i < allData.Length; ++i)
            {
                message.AddByte(allData[i]);
            }
            return message;
        }

        static public void Return(TxMessage message)
        {
            pool.Free(message);
            System.Threading.Interlocked.Decrement(ref allocatedCount);
            if (allocatedCount > 16)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0,
                    "Possible leak of TxMessages, count now {0}. Is someone not calling TxMessage.Return?", allocatedCount);
            }
            else if (allocatedCount < 0)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "More TxMessages returned than have been allocated. Someone is returning messages they have not allocated.");
            }
        }

    }
}
