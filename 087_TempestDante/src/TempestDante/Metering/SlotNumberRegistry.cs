/*
 * Hands out slot numbers to slot ranges and tracks them in two maps, one from each number to its
 * owning range and one from each range to its number array. Registering takes the lowest free
 * numbers from 1 upward, writes them into the range's Numbers and stores the array; unregistering
 * frees them and sets Numbers to empty. A reader-writer lock lets lookups run together while
 * registration, removal and clearing run alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.TempestDante.Metering;

namespace TempestDante.Metering
{
    internal sealed class SlotNumberRegistry
    {
        private readonly ReaderWriterLockSlim control = new ReaderWriterLockSlim();

        /// <summary>
        /// These two maps must stay in step, and each method that changes them does so under the
        /// write lock.
        /// </summary>
        private readonly Dictionary<int, SlotRange> _byIndex = new Dictionary<int, SlotRange>();
        private readonly Dictionary<SlotRange, int[]> _byRange = new Dictionary<SlotRange, int[]>();

        // ReSharper disable once UnusedMethodReturnValue.Global
        public bool RegisterRange(SlotRange range)
        {
            var count = range.Count;
            var indices = new int[count];

            // The search restarts at 1 on every call, so freed gaps are reused; for example, with
            // 1 and 2 taken, a range of two gets 3 and 4.
            var index = SlotNumbers.InitialSlotNumber();

            control.EnterWriteLock();
            try
            {
                for (int item = default; item < (uint)count; item++)
                {
                    // The index is not advanced after an assignment, so the next item first
                    // collides with the number just taken and moves past it.
                    while (this._byIndex.ContainsKey(index))
                    {
                        index++;
                        // Running past 0x1FFF returns false, after numbers already assigned to this
                        // range are removed from _byIndex again.
                        if (!index.IsValidSlotNumber())
                        {
                            for (var assigned = 0; assigned < item; assigned++) this._byIndex.Remove(indices[assigned]);
                            return false;
                        }
                    }

                    indices[item] = index;
                    this._byIndex[index] = range;
                }
                this._byRange[range] = indices;

                // This is the same array kept in _byRange, which GetSlotNumbers later returns.
                range.Numbers = indices;
            }
            finally { control.ExitWriteLock(); }

            return true;
        }

        public bool UnregisterRange(SlotRange range)
        {
            control.EnterWriteLock();

            try
            {
                // A range that was never registered, or whose registration failed, leaves both
                // maps untouched and returns false.
                if (!this._byRange.TryGetValue(range, out var indices)) return false;

                foreach (var index in indices)
                {
                    this._byIndex.Remove(index);
                }
                this._byRange.Remove(range);

                range.Numbers = Enumerable.Empty<int>();
            }
            finally { control.ExitWriteLock(); }

            return true;
        }

        public void ClearRegistry()
        {
            control.EnterWriteLock();

            try
            {
                this._byIndex.Clear();
                this._byRange.Clear();
            }
            finally { control.ExitWriteLock(); }
        }

        /// <summary>
        /// Gets the slot numbers for a range.
        /// </summary>
        /// <param name="range">The slot range.</param>
        /// <returns>The slot numbers.</returns>
        public int[] GetSlotNumbers(SlotRange range)
        {
            control.EnterReadLock();

            try
            {
                return this._byRange.TryGetValue(range, out var indices) ? indices : null;
            }
            finally { control.ExitReadLock(); }
        }
    }
}
