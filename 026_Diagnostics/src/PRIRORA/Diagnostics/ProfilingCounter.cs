using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    ///   A named event counter. Every instance is registered under its name, so the PROFiling
    ///   commands can list and show it.
    /// </summary>
    public sealed class ProfilingCounter
    {
        private static readonly Dictionary<string, ProfilingCounter> sm_Registered = new Dictionary<string, ProfilingCounter>();

        private long m_Count;

        /// <summary>
        ///   Creates the counter and registers it under <paramref name="name"/>, replacing any
        ///   counter registered under that name before.
        /// </summary>
        public ProfilingCounter(string name)
        {
            Name = name;
            lock (sm_Registered)
            {
                sm_Registered[name] = this;
            }
        }

        /// <summary>The name the counter is registered under.</summary>
        public string Name { get; }

        /// <summary>The current count.</summary>
        public long Count => Interlocked.Read(ref m_Count);

        /// <summary>
        ///   Adds one to the count.
        /// </summary>
        public void Increment()
        {
            Interlocked.Increment(ref m_Count);
        }

        /// <summary>
        ///   Writes the names of all registered counters.
        /// </summary>
        public static void ListAll()
        {
            foreach (ProfilingCounter counter in Snapshot())
                Console.WriteLine(counter.Name);
        }

        /// <summary>
        ///   Writes the name and count of all registered counters.
        /// </summary>
        public static void ShowAll()
        {
            foreach (ProfilingCounter counter in Snapshot())
                Console.WriteLine("{0}: {1}", counter.Name, counter.Count);
        }

        private static ProfilingCounter[] Snapshot()
        {
            lock (sm_Registered)
            {
                return sm_Registered.Values.OrderBy(c => c.Name).ToArray();
            }
        }
    }
}
