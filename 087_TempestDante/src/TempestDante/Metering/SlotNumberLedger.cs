using PRIRORA.TempestDante.Metering;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;

namespace TempestDante.Metering
{
    /// <summary>
    /// "Ledger" for allocated slot numbers.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class SlotNumberLedger
    {
        // Used for coordinating access
        private readonly ReaderWriterLockSlim rangeLock = new ReaderWriterLockSlim();

        // Maps node numbers to the slot range that they were assigned
        private readonly Dictionary<Int32, SlotRange> rangesByNumber = new Dictionary<Int32, SlotRange>();

        // Maps from slot range to all node numbers in the range
        private readonly Dictionary<SlotRange, Int32[]> numbersByRange = new Dictionary<SlotRange, Int32[]>();

        /// <summary>
        /// Shared creation policy gives one ledger per container, so node numbers are unique across
        /// all slot ranges.
        /// </summary>
        [ImportingConstructor]
        private SlotNumberLedger() { }

        /// <summary>
        /// Registers a range of node numbers to the given range.
        /// </summary>
        public Boolean Register(SlotRange slotRange)
        {
            // Critical section
            this.rangeLock.EnterWriteLock();
            // The whole allocation is done under the write lock, so two ranges can never be given
            // the same number.
            try
            {
                // Convert count to number that works with arrays
                UInt32 count = slotRange.Count;

                // Enough space for all the node numbers
                Int32[] nodeNumbers = new Int32[count];

                // The candidate for the next node number
                Int32 nodeNumber = NodeNumber.First();

                // Assign each node number their own number
                for (Int32 offset = 0; offset < count; offset++)
                {
                    // Find the next number that isn't assigned
                    while (this.rangesByNumber.ContainsKey(nodeNumber))
                    {
                        // The scan starts from 1 each time, so numbers freed by Unregister are
                        // reused. For example, with 1 to 3 taken, a range of Count 2 gets 4 and 5.
                        nodeNumber++;

                        // Check if we ran out of space for a node number
                        if (nodeNumber.IsValidNodeNumber() == false)
                        {
                            // Numbers already written into rangesByNumber for this range are
                            // removed again, and the range's Numbers is not set.
                            for (Int32 assigned = 0; assigned < offset; assigned++) this.rangesByNumber.Remove(nodeNumbers[assigned]);
                            return false;
                        }
                    }

                    // Save the node number
                    nodeNumbers[offset] = nodeNumber;
                    // Claimed at once, so the next offset in the same loop skips this number.
                    this.rangesByNumber[nodeNumber] = slotRange;
                }

                // The slot range remembers all node numbers assigned
                this.numbersByRange[slotRange] = nodeNumbers;
                // The same array is stored in the ledger and given to the range, so both see the
                // same numbers.
                slotRange.Numbers = nodeNumbers;

            }
            finally
            {
                this.rangeLock.ExitWriteLock();
            }

            return true;
        }

        /// <summary>
        /// Removes the node numbers registered to the given range,
        /// returning whether or not there were any to remove.
        /// </summary>
        public Boolean Unregister(SlotRange slotRange)
        {
            // Critical section
            this.rangeLock.EnterWriteLock();
            try
            {
                // This will contain the node numbers to remove, if there are any
                Int32[] slotNumbers;

                // Check if there were any slot numbers

                if (this.numbersByRange.TryGetValue(slotRange, out slotNumbers) == false) return false;
                // Remove the slot numbers' registration
                foreach (Int32 nodeNumber in slotNumbers)
                {
                    // Frees each number for reuse by later Register calls.
                    this.rangesByNumber.Remove(nodeNumber);
                }
                this.numbersByRange.Remove(slotRange);

                // Indicate that the slot range has no slot numbers
                slotRange.Numbers = Enumerable.Empty<Int32>();
            }
            finally
            {
                // Released in finally, so an exception cannot leave the writer lock held.
                this.rangeLock.ExitWriteLock();
            }

            return true;
        }

        /// <summary>
        /// Forgets all number assignments.
        /// </summary>
        public void Clear()
        {
            // SlotRange.Numbers on ranges registered earlier is not reset here, only the ledger's
            // own maps.
            this.rangeLock.EnterWriteLock();
            try
            {
                // Both maps are cleared under the one write lock, so a reader never sees one
                // cleared without the other.
                this.rangesByNumber.Clear();
                this.numbersByRange.Clear();
            }
            finally { this.rangeLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Returns all the node numbers assigned to the given slot range,
        /// or null if the slot range doesn't have any assigned.
        /// </summary>
        public Int32[] GetNumbers(SlotRange slotRange)
        {
            // Enter read lock
            this.rangeLock.EnterReadLock();
            // A read lock lets lookups run at the same time as each other while still excluding
            // Register, Unregister and Clear.
            try
            {
                // Try to get the numbers and return the result
                return this.numbersByRange.TryGetValue(slotRange, out Int32[] numbers)
                     ? numbers : null;
            }
            finally
            {
                // Exit lock when finished
                this.rangeLock.ExitReadLock();
            }
        }
    }
}
