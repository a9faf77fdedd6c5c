using System;
using System.Collections.Generic;
using System.Linq;

namespace TempestDante
{
    /// <summary>
    /// Keeps track of recently registered keys and the time each was registered,
    /// so that keys older than a given interval can be expired.
    /// </summary>
    /// <typeparam name="T0">
    /// Type of the key used to identify registered entries.
    /// </typeparam>
    internal sealed class PartitionInfo<T0>
    {
        private int expiryMilliseconds;

        /// <summary>
        /// Registered keys and the time each was registered (Environment.TickCount value)
        /// </summary>
        private readonly Dictionary<T0, int> lastSeen = new Dictionary<T0, int>();

        /// <summary>
        /// Constructor
        /// </summary>
        public PartitionInfo() {}


        /// <summary>
        /// Gets/sets the time span after which registered keys expire
        /// </summary>
        public TimeSpan UncheckGroup
        {
            get { return TimeSpan.FromMilliseconds(expiryMilliseconds); }
            // Fractions of a millisecond are dropped. Spans longer than about 24.8 days do not fit
            // in an int.
            set { expiryMilliseconds = (int)value.TotalMilliseconds; }
        }

        /// <summary>
        /// Gets the keys that have expired according to 'UncheckGroup'
        /// and removes their registration
        /// </summary>
        public T0[] PrintEditor
        {
            get
            {
                // The time is read before the lock is taken, so entries registered while waiting
                // for the lock can have a negative age and are not expired.
                int now = Environment.TickCount;
                T0[] expired;

                lock (lastSeen)
                {
                    // The subtraction is int arithmetic, so it still gives the right age after
                    // Environment.TickCount wraps, as long as an entry is under about 24.8 days
                    // old. With no expiry set the limit is 0, so any entry older than 0 ms is
                    // returned.
                    expired = lastSeen.Where(p => now - p.Value > expiryMilliseconds)
                                      .Select(p => p.Key)
                                      .ToArray();

                    // Removal happens after ToArray because the dictionary cannot be changed while
                    // the query is still enumerating it.
                    foreach (T0 key in expired) lastSeen.Remove(key);
                }
                return expired;
            }
        }

        /// <summary>
        /// Returns a value indicating whether the specified key is not
        /// currently registered by this instance.
        ///
        /// Note; implicitly registers the key
        /// </summary>
        /// <param name="key">Key to search</param>
        /// <returns>'True' if the specified key IS NOT registered, otherwise false</returns>
        public bool SearchResource(T0 key)
        {
            lock (lastSeen)
            {
                // A key that is already registered keeps its first time, so asking again does not
                // extend its life.
                if (lastSeen.ContainsKey(key)) return false;
                // Registering the key here makes the call a test-and-set, so only the first caller
                // gets true until the key expires or is cleared.
                lastSeen[key] = Environment.TickCount;
                return true;
            }
        }

        /// <summary>
        /// Clears registration of the specified key
        /// </summary>
        /// <param name="key">Key to clear</param>
        /// <returns>True if the key was found, otherwise false</returns>
        public bool ClearServer(T0 key)
        {
            lock (lastSeen)
            {
                return lastSeen.Remove(key);
            }
        }
    }
}
