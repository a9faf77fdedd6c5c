using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    ///   A named stopwatch that adds up the time between each Start and Stop. Every instance is
    ///   registered under its name, so the PROFiling commands can list and show it.
    /// </summary>
    public sealed class ProfilingStopwatch
    {
        private static readonly Dictionary<string, ProfilingStopwatch> sm_Registered = new Dictionary<string, ProfilingStopwatch>();

        private readonly Stopwatch m_Stopwatch = new Stopwatch();
        private readonly object m_Lock = new object();
        private TimeSpan m_Longest;

        /// <summary>
        ///   Creates the stopwatch and registers it under <paramref name="name"/>, replacing any
        ///   stopwatch registered under that name before.
        /// </summary>
        public ProfilingStopwatch(string name)
        {
            Name = name;
            lock (sm_Registered)
            {
                sm_Registered[name] = this;
            }
        }

        /// <summary>The name the stopwatch is registered under.</summary>
        public string Name { get; }

        /// <summary>The number of completed Start/Stop periods.</summary>
        public long Count { get; private set; }

        /// <summary>
        ///   Starts a timed period.
        /// </summary>
        public void Start()
        {
            lock (m_Lock)
            {
                m_Stopwatch.Restart();
            }
        }

        /// <summary>
        ///   Ends the timed period and adds it to the totals.
        /// </summary>
        public void Stop()
        {
            lock (m_Lock)
            {
                m_Stopwatch.Stop();
                TimeSpan period = m_Stopwatch.Elapsed;
                Total += period;
                if (period > m_Longest)
                    m_Longest = period;
                Count++;
            }
        }

        /// <summary>The sum of all completed periods.</summary>
        public TimeSpan Total { get; private set; }

        /// <summary>
        ///   Writes the names of all registered stopwatches.
        /// </summary>
        public static void ListAll()
        {
            foreach (ProfilingStopwatch stopwatch in Snapshot())
                Console.WriteLine(stopwatch.Name);
        }

        /// <summary>
        ///   Writes the details of the stopwatch registered under <paramref name="name"/>.
        /// </summary>
        public static void ShowByName(string name)
        {
            ProfilingStopwatch stopwatch;
            lock (sm_Registered)
            {
                sm_Registered.TryGetValue(name ?? string.Empty, out stopwatch);
            }

            Console.WriteLine(stopwatch != null
                                  ? stopwatch.ToString()
                                  : string.Format("No profiling stopwatch named \"{0}\".", name));
        }

        public override string ToString()
        {
            lock (m_Lock)
            {
                double average = Count == 0 ? 0 : Total.TotalMilliseconds / Count;
                return string.Format("{0}: count {1}, total {2:N3}ms, average {3:N3}ms, longest {4:N3}ms",
                                     Name, Count, Total.TotalMilliseconds, average, m_Longest.TotalMilliseconds);
            }
        }

        private static ProfilingStopwatch[] Snapshot()
        {
            lock (sm_Registered)
            {
                return sm_Registered.Values.OrderBy(s => s.Name).ToArray();
            }
        }
    }
}
