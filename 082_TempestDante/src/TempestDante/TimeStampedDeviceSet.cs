/*
 * Holds items together with the TickCount at which each was added, and releases them once they are
 * older than Delay. ElapsedItems returns and removes every expired item in one locked step, so
 * each item is handed out once. Add ignores duplicates without refreshing their stamp, and every
 * access to the dictionary is locked.
 */
using System.Collections.Generic;
using System.Linq;

namespace TempestDante
{
    /// <summary>
    /// Container providing immediate and delayed exposures of items; items can always be added but will not be exposed until after the specified delay elapses.
    /// </summary>
    /// <typeparam name="T0">
    /// Type of the item contents.
    /// </typeparam>
    sealed class TimeStampedDeviceSet<T0>
    {
        /// <summary>
        /// The setter truncates to whole milliseconds, so 1.9 ms is stored as 1.
        /// </summary>
        public System.TimeSpan Delay { get { return System.TimeSpan.FromMilliseconds(this.delayMilliseconds); } set { this.delayMilliseconds = (int)value.TotalMilliseconds; } }

        public T0[] ElapsedItems
        {
            get
            {
                // now is taken once, so every item is tested against the same instant.
                var elapsedFilter = new ElapsedFilter
                {
                    owner = this,
                    now = System.Environment.TickCount
                };

                T0[] returnValue;

                lock (this.items)
    		    {
	    		    returnValue = this.items.Where(elapsedFilter.IsElapsed).Select(p => p.Key).ToArray();
                    var xs = returnValue;
                    for (int i = 0; i < xs.Length; i++)
                    {
                        var x = xs[i];
                        this.items.Remove(x);
                    }
                 }

                return returnValue;
            }
        }

        public bool Add(T0 item)
        {
            lock (this.items)
            {
                if (this.items.ContainsKey(item))
                {
                    return false;
                }
                this.items[item] = System.Environment.TickCount;
                return true;
            }
        }

        public bool Remove(T0 item)
        {
            lock (this.items)
            {
                return this.items.Remove(item);
            }
        }

        private sealed class ElapsedFilter
        {
            public int  now;
            public TempestDante.TimeStampedDeviceSet<T0>  owner;

		    internal bool IsElapsed(KeyValuePair<T0, int> arg)
		    {
			    // The comparison is strictly greater: with a 500 ms delay, an item stamped at 1000
			    // stays at tick 1500 and is released at 1501. In the default unchecked context,
			    // the int subtraction also gives the right span across a TickCount wrap.
			    return this.now - arg.Value > this.owner.delayMilliseconds;
            }
	    }

        public TimeStampedDeviceSet()
        { }

        int delayMilliseconds;
        readonly Dictionary<T0, int> items = new Dictionary<T0, int>();
    }
}
