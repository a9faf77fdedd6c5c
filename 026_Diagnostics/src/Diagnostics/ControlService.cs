/*
 * Keeps pooled, thread-safe hit counters keyed by name, stored in the dictionary that the
 * PathToken base class provides. Instances come from a shared static pool through Acquire and go
 * back to it through Free.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.MemoryPool;

namespace Diagnostics
{
    internal class ControlService : PathToken<Dictionary<string, uint>, KeyValuePair<string, uint>>
	{
        private static readonly MemoryPool<ControlService> Pool = new MemoryPool<ControlService>();

        public
        ControlService() { }

        public static ControlService
        Acquire() { return Pool.Get(); }

        public string[] Names
        {
            get
            {
                lock (Collection)
                {
                    // Returns a copy taken under the lock, so callers can enumerate it while other
                    // threads keep incrementing.
                    return Collection.Keys.Distinct().ToArray();
                }
            }
        }

        public void Increment(string name)
        {
            lock (this.Collection)
            {
                uint lifetimeHitCount;
                // A name that has not been seen yet starts at 1; for example, three Increment("x")
                // calls leave "x" at 3.
                if (this.Collection.TryGetValue(name, out lifetimeHitCount))
                {
                    this.Collection[name] = ++lifetimeHitCount;
                }
                else
                {
                    this.Collection[name] = 1;
                }
            }
        }

        public uint GetHitCount(string name)
        {
            uint rv;
            lock (this.Collection)
            {
                // Names that were never incremented report 0 rather than throwing.
                rv = (uint)(this.Collection.TryGetValue(name, out rv) ? rv : 0);
            }
            return rv;
        }

        /// <summary>
        /// Returns this instance to the shared pool; the caller must not use it afterwards.
        /// </summary>
        public override void
        Free() { Pool.Free(this); }
    }
}
