/*
 * Pooled receive message for the meter protocol: a two-byte header with the command code at offset
 * 0 and the payload length at offset 1, then the payload and one trailing checksum byte. Allocate
 * and Return wrap a shared pool and keep a count of outstanding messages so that leaks or extra
 * returns get traced.
 */
using System;
using PRIRORA.UtilsLib.MemoryPool;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.TempestSerialProtocol
{

    public sealed class RxMessage : SerialFramework.RxMessage
    {
        const int codeIndex = 0;
        const int lengthIndex = 1;
        const int headerSize = 2;

        /// <summary>
        /// The length field is one byte, so 255 is the largest payload; the buffer gets one extra
        /// byte so the checksum after a full 255-byte payload still fits.
        /// </summary>
        const int maxPayloadSize = 255; // 0xFF
        static private int allocatedCount=0;

        public RxMessage()
            : base (headerSize,maxPayloadSize + 1,codeIndex,lengthIndex)
        { }

        static private readonly MemoryPool<RxMessage> pool = new MemoryPool<RxMessage>(true);
        static private readonly SeverityTraceSource traceSource =  new SeverityTraceSource("RxMessage");
        
        static public RxMessage Allocate()
        {
            System.Threading.Interlocked.Increment(ref allocatedCount);
            return pool.Get();
        }

        static public void Return(RxMessage message)
        {
            pool.Free(message);
            System.Threading.Interlocked.Decrement(ref allocatedCount);
            if (allocatedCount > 16)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0,
                    "Possible leak of RxMessages, count now {0}. Is someone not calling RxMessage.Return?", allocatedCount);
            }
            else if (allocatedCount < 0)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "More RxMessages returned than have been allocated. Someone is returning messages they have not allocated.");
            }
        }

        /// <summary>
        /// Sums code, length and every payload byte in a Byte, so the total wraps modulo 256. For
        /// example, code 0x10, length 2 and payload 01 02 give 0x15, which must equal the byte just
        /// after the payload.
        /// </summary>
        public Boolean CheckCrc()
        {
            Byte checkValue = Code;
            checkValue += PayloadLength;
            for (int i = 0; i < PayloadLength; i++)
            {
               checkValue += PayloadBuffer[i];
            }
            return checkValue == PayloadBuffer[PayloadLength];
        }
    }
}
