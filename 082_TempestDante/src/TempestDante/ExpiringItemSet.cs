using System;
using System.Collections.Generic;
using System.Linq;

namespace TempestDante
{
    /// <summary>
    /// Provides a container for items that expire after a timeout.
    /// </summary>
    internal sealed class ExpiringItemSet<T>
    {
        /// <summary>
        /// Items currently held, with the tick count at which each was added.
        /// </summary>
        private readonly Dictionary<T, int> entries = new Dictionary<T, int>();

        /// <summary>
        /// How long, in milliseconds, before expired items are removed.
        /// </summary>
        private int timeoutMilliseconds;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpiringItemSet{T}" /> class.
        /// </summary>
        public ExpiringItemSet()
        {
        }

        /// <summary>
        /// Gets or sets how long before expired items are removed.
        /// </summary>
        public TimeSpan Timeout
        {
            // Default timeout is zero, so until it is set every item counts as expired once at
            // least one tick has passed since it was added.
            get => TimeSpan.FromMilliseconds(this.timeoutMilliseconds);
            // Casting truncates fractions, so 1.9 ms is stored as 1; a span over about 24.8 days
            // overflows the int range.
            set => this.timeoutMilliseconds = (int)value.TotalMilliseconds;
        }

        /// <summary>
        /// Gets all currently expired items and removes them from the container.
        /// </summary>
        public T[] ExpiredItems
        {
            get
            {
                // The tick count is read once so that every entry is compared against the same
                // instant.
                int currentTickCount = Environment.TickCount;
                T[] expiredItems;
                lock (this.entries)
                {
                    // Subtracting wrapped tick counts still gives the right elapsed time, because
                    // Environment.TickCount wraps from int.MaxValue to int.MinValue after about
                    // 24.9 days; for example, added at 2147483000 and read at -2147483000 gives
                    // 1296 ms.
                    expiredItems = this.entries.Where(entry => currentTickCount - entry.Value > this.timeoutMilliseconds).Select(entry => entry.Key).ToArray();
                    // Removal runs over a copied array, since removing from the dictionary while
                    // enumerating it would throw.
                    foreach (T item in expiredItems)
                    {
                        this.entries.Remove(item);
                    }
                }

                return expiredItems;
            }
        }

        /// <summary>
        /// Attempts to add an item to the container.
        /// </summary>
        /// <param name="item">Item to add</param>
        /// <returns><c>true</c> if the item was added, <c>false</c> if it was already present.</returns>
        public bool TryAdd(T item)
        {
            lock (this.entries)
            {
                if (this.entries.ContainsKey(item))
                {
                    return false;
                }

                // An item that is already present keeps its original tick, so adding it again does
                // not extend its lifetime.
                this.entries[item] = Environment.TickCount;
                return true;
            }
        }

        /// <summary>
        /// Removes an item from the container.
        /// </summary>
        /// <param name="item">Item to remove.</param>
        /// <returns><c>true</c> if the item was removed.</returns>
        public bool Remove(T item)
        {
            lock (this.entries)
            {
                return this.entries.Remove(item);
            }
        }
    }
}
