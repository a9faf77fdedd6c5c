/*
 * Hands out integer indices to browsed devices through an IndexMap of DeviceId, using a
 * reserve-then-commit scheme. AllocateIndexToDevice returns an existing index, or allocates a new
 * one and records it as a reservation. CommitAllocation or CancelAllocation then settles that
 * reservation. AllocatedIndicesChanged is raised on commit and when a committed device is
 * deallocated, but not when a reservation is made or cancelled. One instance is shared through the
 * lazily created Instance property.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DanteFacade;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;

namespace PRIRORA.TempestDante
{
    public class BrowsedDeviceIndexAllocator
    {
        public event EventHandler AllocatedIndicesChanged;

        [System.ComponentModel.Composition.Export]
        public static BrowsedDeviceIndexAllocator Instance
        {
            get
            {
                return INSTANCE_SINGLETON.Value;
            }
        }

        public int[] AllocatedIndices
        {
            get
            {
                return this.indexMap.AllocatedIndices;
            }
        }

        public Dictionary<int, DeviceId> DeviceIdsByIndex
        {
            get
            {
                // Builds a new dictionary on every read; an index whose Lookup fails maps to null,
                // because that is what GetDeviceIdByIndex returns.
                return this.indexMap.AllocatedIndices.ToDictionary(id => id, GetDeviceIdByIndex);
            }
        }

        public int AllocateIndexToDevice(DeviceId deviceId)
        {
            int index;
            // A device that already has an index gets it back with no new reservation, so a
            // following CommitAllocation returns false and raises no event.
            if (this.indexMap.Resolve(deviceId, out index))
            {
                return index;
            }
            if (!this.indexMap.Allocate(deviceId, out index))
            {
                TRACE.TraceEvent(TraceEventType.Warning, 0, "Failed to allocate new ID for detected device {0}", deviceId);
                // -1 signals failure, both here and in GetDeviceIndex.
                return -1;
            }
            this.reservations[deviceId] = index;
            return index;
        }

        public void DeallocateIndexFromDevice(DeviceId deviceId)
        {
            // A device that is still only reserved is cancelled instead, which frees its index
            // without raising AllocatedIndicesChanged.
            if (this.reservations.ContainsKey(deviceId))
            {
                CancelAllocation(deviceId);
                return;
            }
            if (!this.indexMap.Deallocate(deviceId))
            {
                TRACE.TraceEvent(TraceEventType.Warning, 0, "Failed to deallocate unknown device {0}", deviceId);
                return;
            }
            OnAllocatedIndicesChanged();
        }

        public bool CommitAllocation(DeviceId deviceId)
        {
            if (!this.reservations.ContainsKey(deviceId))
            {
                return false;
            }
            this.reservations.Remove(deviceId);
            OnAllocatedIndicesChanged();
            return true;
        }

        public bool CancelAllocation(DeviceId deviceId)
        {
            if (!this.reservations.ContainsKey(deviceId))
            {
                return false;
            }
            this.reservations.Remove(deviceId);
            // No event is raised because the reservation was never announced through
            // AllocatedIndicesChanged.
            this.indexMap.Deallocate(deviceId);
            return true;
        }

        public DeviceId GetDeviceIdByIndex(int index)
        {
            DeviceId deviceId;
            if (!this.indexMap.Lookup(index, out deviceId))
            {
                return null;
            }
            return deviceId;
        }

        public int GetDeviceIndex(DeviceId deviceId)
        {
            int index;
            if (!this.indexMap.Resolve(deviceId, out index))
            {
                return -1;
            }
            return index;
        }

        private void OnAllocatedIndicesChanged()
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invocation.
            var handler = this.AllocatedIndicesChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        static readonly Lazy<BrowsedDeviceIndexAllocator> INSTANCE_SINGLETON = new Lazy<BrowsedDeviceIndexAllocator>(() => new BrowsedDeviceIndexAllocator());
        static readonly SeverityTraceSource TRACE = new SeverityTraceSource("BrowsedDeviceIndexAllocator");

        private BrowsedDeviceIndexAllocator()
        { }

        readonly IndexMap<DeviceId> indexMap = new IndexMap<DeviceId>();
        readonly Dictionary<DeviceId, int> reservations = new Dictionary<DeviceId, int>();
    }
}
