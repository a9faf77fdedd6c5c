/*
 * Mirrors a source of allocated indices into an integer-list assigner function for the device
 * regularity. The constructor creates the list function and subscribes to the allocator's change
 * event. On each change, the allocator's current AllocatedIndices are sent to that function, so
 * nothing is sent before the first change event.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using IntListAssignerFunction = global::IODevice.GenericControl.IntListAssignerFunction;

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// Maintains a map on availble indices into device's world.
    /// </summary>
    public class DeviceRangeIndicesMonitor
    {
        private readonly IntListAssignerFunction availableIndices;
        private readonly IReportsAllocatedIndices allocatedIndices;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DeviceRangeIndicesMonitor(AssignerRegularity deviceRegularity, 
            IReportsAllocatedIndices indexAllocations)
        {
            this.availableIndices = (new IntListAssignerFunction(deviceRegularity));
            this.allocatedIndices = indexAllocations;

            this.allocatedIndices.AllocatedIndicesChanged += OnAllocatedIndicesChanged;
        }

        private void OnAllocatedIndicesChanged(object sender, EventArgs args)
        {
            // The whole current set is sent on every change rather than only the difference.
            availableIndices.SendValues(allocatedIndices.AllocatedIndices);
        }
    }
}
