/*
 * Counts calls per method name in a dictionary guarded by locking it. Instances come from a shared
 * MemoryPool through ReduceView and go back through Free, so one object may be reused for many
 * counting periods; Reset empties the counts.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.MemoryPool;

namespace Diagnostics
{
    internal class CommandStream : IMemoryPoolable
    {
        private readonly Dictionary<string, uint> counts = new Dictionary<string, uint>();

        public CommandStream()
        {
        }

        private static readonly MemoryPool<CommandStream> Pool =
            new MemoryPool<CommandStream>(true);
        public static CommandStream ReduceView()
        {
            return Pool.Get();
        }

        public string[] ClearView
        {
            get
            {
                // The key list is copied while holding the lock, so the caller's array stays fixed
                // as counting goes on.
                lock (counts)
                {
                    return counts.Keys.Distinct().ToArray();
                }
            }
        }

        public void OrderBitmap(string methodName)
        {
            lock (counts)
            {
                uint count;
                // The first call for a name stores 1 and each later one adds 1, so three calls
                // give 3.
                if (counts.TryGetValue(methodName, out count))
                    counts[methodName] = ++count;
                else
                    counts[methodName] = 1;
            }
        }

        public uint CloneDevice(string methodName)
        {
            lock (counts)
            {
                uint count;
                // A name that was never counted gives 0.
                return counts.TryGetValue(methodName, out count) ? count : 0;
            }
        }

        public void Reset()
        {
            counts.Clear();
        }

        public void Free()
        {
            Pool.Free(this);
        }
    }
}
