/*
 * Buffers incoming bytes so that readers can take them in fixed-size chunks, waiting up to a
 * deadline until enough have arrived. WriteData appends a whole batch while holding a lock on the
 * collection, then signals an auto-reset event. ReadData tries to take the requested count, and
 * between tries it waits on that event in 5 ms slices until the deadline passes. Flush discards
 * whatever is queued. All three take the same lock, so a read never sees only part of a write.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.SerialFramework
{
    public class SerialDataBuffer
    {
        private readonly BlockingCollection<byte> bufferedData = new BlockingCollection<byte>(new ConcurrentQueue<byte>());
        private readonly AutoResetEvent dataReceivedEvent = new AutoResetEvent(false);

        public bool Flush()
        {
            lock (bufferedData)
            {
                var count = bufferedData.Count;
                for (var i = 0; i < count; i++)
                {
                    byte value;
                    bufferedData.TryTake(out value);
                }
            }
            return true;
        }

        public void WriteData(IEnumerable<byte> data)
        {
            lock (bufferedData)
            {

                foreach (var value in data)
                {
                    bufferedData.Add(value);
                }
            }
            dataReceivedEvent.Set();
        }

        public bool ReadData(uint numBytesToRead, byte[] output, uint timeoutSeconds = 0)
        {
            var startTime = Environment.TickCount;
            // With the default of zero seconds, the wait loop's condition is false at once, so
            // only one attempt is made.
            var timeout = (int)timeoutSeconds * 1000;
            do
            {
                if (TryReadData((int) numBytesToRead, output))
                {
                    return true;
                }
            } while (DataAvailablePreventTimeout(startTime, timeout));
            return false;
        }

        private bool DataAvailablePreventTimeout(int startTime, int timeout)
        {
            while (((Environment.TickCount - startTime) < timeout))
            {
                // The short wait lets the deadline be rechecked. A signal that arrives before
                // enough bytes are present just leads to another TryReadData attempt.
                if (dataReceivedEvent.WaitOne(5))
                {
                    return true;
                }
            }
            return false;
        }

        private bool TryReadData(int count, byte[] buffer)
        {
            lock (bufferedData)
            {
                // Nothing is taken unless the full count is present, so a short buffer keeps its
                // bytes for a later attempt.
                if (bufferedData.Count < count)
                {
                    return false;
                }
                var i = 0;
                // The count check under the lock means the consuming enumeration cannot block
                // here. Take stops after count bytes, so output must hold at least that many.
                foreach (var b in bufferedData.GetConsumingEnumerable().Take(count))
                {
                    buffer[i++] = b;
                }
                return true;
            }
        }
    }
}
