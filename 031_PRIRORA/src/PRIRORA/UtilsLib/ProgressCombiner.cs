using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Combines the progress of several reporters into one percentage, each weighted by the
    /// weight it registered with. With no reporters the combined progress is 100.
    /// </summary>
    public sealed class ProgressCombiner
    {
        private readonly object m_lock = new object();
        private readonly Dictionary<int, Reporter> m_reporters = new Dictionary<int, Reporter>();
        private int m_nextId;

        public event EventHandler ProgressChanged;

        /// <summary>
        /// Adds a reporter at 0 % and gives the id to report its progress under.
        /// </summary>
        public int RegisterProgressReporter(int weight)
        {
            if (weight <= 0) throw new ArgumentOutOfRangeException(nameof(weight));
            int id;
            lock (m_lock)
            {
                id = ++m_nextId;
                m_reporters.Add(id, new Reporter { Weight = weight });
            }
            ProgressChanged?.Invoke(this, EventArgs.Empty);
            return id;
        }

        /// <summary>
        /// Sets a reporter's progress, clamped to 0..100.
        /// </summary>
        public void UpdateProgress(int reporterId, int percent)
        {
            lock (m_lock)
            {
                if (!m_reporters.TryGetValue(reporterId, out Reporter reporter))
                    throw new ArgumentException($"Unknown progress reporter {reporterId}", nameof(reporterId));
                reporter.Percent = Math.Max(0, Math.Min(100, percent));
                Monitor.PulseAll(m_lock);
            }
            ProgressChanged?.Invoke(this, EventArgs.Empty);
        }

        public int Progress
        {
            get
            {
                lock (m_lock)
                {
                    return ProgressLocked;
                }
            }
        }

        /// <summary>
        /// Waits until every reporter is at 100 %; false when the timeout passed first.
        /// </summary>
        public bool WaitForCompletion(TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            lock (m_lock)
            {
                while (ProgressLocked < 100)
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return false;
                    Monitor.Wait(m_lock, left);
                }
                return true;
            }
        }

        private int ProgressLocked
        {
            get
            {
                long totalWeight = m_reporters.Values.Sum(r => (long)r.Weight);
                if (totalWeight == 0) return 100;
                return (int)(m_reporters.Values.Sum(r => (long)r.Weight * r.Percent) / totalWeight);
            }
        }

        private sealed class Reporter
        {
            public int Weight;
            public int Percent;
        }
    }
}
