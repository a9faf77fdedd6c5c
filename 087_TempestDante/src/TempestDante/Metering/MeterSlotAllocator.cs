/*
 * Gives each SlotRange its own set of distinct meter slot numbers from 1 up to
 * MeterSlotNumbers.Max. It keeps two maps: slot to range, used to find free numbers, and range to
 * slots, used to release them. Allocate writes the chosen numbers into range.Numbers, and Release
 * resets them to empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.TempestDante.Metering;

namespace TempestDante.Metering
{
    internal sealed class MeterSlotAllocator
    {
        public MeterSlotAllocator()
        {
        }

        public bool Allocate(SlotRange range)
        {
            // A count of 0 succeeds and gives an empty slot array.
            uint count = range.Count;
            var slots = new int[(int)count];
            // The search starts at 1, and slot carries over from one iteration to the next, so the
            // lowest free numbers are taken in ascending order. Example: with 1, 2 and 4 taken, a
            // count of 2 gets 3 and 5.
            int slot = MeterSlotNumbers.Default();
            slotLock.EnterWriteLock();
            try
            {
                for (int i = 0; i < count; i++)
                {
                    while (rangesBySlot.ContainsKey(slot))
                    {
                        slot++;
                        if (!MeterSlotNumbers.IsValid(slot))
                        {
                            // Running past Max undoes the slots taken so far in this call and
                            // returns false, leaving range.Numbers unchanged.
                            for (int j = 0; j < i; j++)
                            {
                                rangesBySlot.Remove(slots[j]);
                            }

                            return false;
                        }
                    }

                    slots[i] = slot;
                    rangesBySlot[slot] = range;
                }

                slotsByRange[range] = slots;
                range.Numbers = slots;
            }
            finally
            {
                slotLock.ExitWriteLock();
            }

            return true;
        }

        public bool Release(SlotRange range)
        {
            slotLock.EnterWriteLock();
            try
            {
                int[] slots;
                if (!slotsByRange.TryGetValue(range, out slots))
                {
                    // Returns false for a range that holds no allocation.
                    return false;
                }

                foreach (var key in slots)
                {
                    rangesBySlot.Remove(key);
                }

                slotsByRange.Remove(range);
                range.Numbers = Enumerable.Empty<int>();
            }
            finally
            {
                slotLock.ExitWriteLock();
            }

            return true;
        }

        public void ReleaseAll()
        {
            slotLock.EnterWriteLock();
            try
            {
                // Both maps are cleared without changing any range's Numbers.
                rangesBySlot.Clear();
                slotsByRange.Clear();
            }
            finally
            {
                slotLock.ExitWriteLock();
            }
        }

        public int[] GetSlots(SlotRange range)
        {
            slotLock.EnterReadLock();
            try
            {
                int[] slots;
                // Returns null when the range holds no allocation.
                return slotsByRange.TryGetValue(range, out slots) ? slots : null;
            }
            finally
            {
                slotLock.ExitReadLock();
            }
        }

        private readonly ReaderWriterLockSlim slotLock = new ReaderWriterLockSlim();

        private readonly Dictionary<int, SlotRange> rangesBySlot = new Dictionary<int, SlotRange>();

        private readonly Dictionary<SlotRange, int[]> slotsByRange = new Dictionary<SlotRange, int[]>();
    }
}
