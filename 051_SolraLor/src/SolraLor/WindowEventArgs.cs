using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Provides query and update services related to sub-host and slot domains which are created by Logicals engine.
    /// </summary>
    sealed class WindowEventArgs : AddinStream
    {
        /// <summary>
        /// Package internal constructor to create a new instance of <see cref="WindowEventArgs"/> object.
        /// </summary>
        internal WindowEventArgs(XmlFileLoader subHostManager)
        {
            this.subHostManager = subHostManager;
        }

        /// <summary>
        /// Gets logical slots that are created at present.
        /// </summary>
        public Slot[] LogicalSlots
        {
            // Every sub-domain of every logical sub-host is cast to Slot, so a non-slot child
            // makes this throw.
            get { return subHostManager.LogicalSubHosts.SelectMany(GetSlots).Cast<Slot>().ToArray(); }
        }

        /// <summary>
        /// Determines if a given address identifies a logical slot.
        /// </summary>
        /// <param name="address">Address that potentially identifies a logical slot.</param>
        /// <returns>
        /// <c>True</c> if the given address identifies a logical slot, <c>false</c> otherwise. Return false also if the address is
        /// invalid.
        /// </returns>
        public bool IsLogicalSlot(Address address)
        {
            // The IsSlot check runs first so that GetLogicalSlot's assertion never fails for a
            // non-slot address.
            return address.IsSlot && GetLogicalSlot(address) != null;
        }

        /// <summary>
        /// Provides slot domain with the given slot address based on operation mode.
        /// </summary>
        /// <param name="logicalDeviceSlotAddress">Address to identify the queried slot.</param>
        /// <returns>The slot domain if slot is found, null otherwise.</returns>
        public Slot GetLogicalSlot(Address logicalDeviceSlotAddress)
        {
            PriroraAssert.Assert(logicalDeviceSlotAddress.IsSlot, "logicalDeviceSlotAddress.IsSlot");
            // The slot's sub-host part is used as the HostID that picks the logical sub-host.
            var hostId = new HostID(logicalDeviceSlotAddress.SubHost);
            var logicalSubHost = subHostManager.GetSubHost(hostId);
            if (logicalSubHost == null)
            {
                // A slot under a sub-host that is not logical is never returned, even if that slot
                // exists.
                return null;
            }
            return DomainsManager.GetDomain(logicalDeviceSlotAddress) as Slot;
        }

        /// <summary>
        /// Registers a new slot domain based on the logical device provided.
        /// </summary>
        /// <param name="logicalDevice">The logical device to base the slot after.</param>
        /// <returns>A newly created and registered slot domain.</returns>
        public Slot CreateLogicalSlot(LogicalDevice logicalDevice)
        {
            PriroraAssert.Assert(logicalDevice != null, "logicalDevice != null");
            // The owning sub-host is created here if it does not exist yet.
            var logicalHost = subHostManager.GetSubHost(logicalDevice.OwningHostId, true);
            if (logicalHost == null)
            {
                throw new System.InvalidOperationException("Failed to recover logicals sub-host domain");
            }
            // Slot indices start at 1; 0 means every index from 1 to 65534 is taken.
            var freeSlotIndex = OutlineStream.FindFreeIndex(DomainsManager, logicalHost);
            var slot = freeSlotIndex != 0
                ? new Slot(logicalHost, freeSlotIndex, logicalDevice.Name, Arrangement.Complex)
                : null;
            // When no index is free the slot is null and is passed on to RegisterDomain as it is.
            if (!DomainsManager.RegisterDomain(slot))
            {
                throw new System.InvalidOperationException("Failed to register new slot domain");
            }
            return slot;
        }

        /// <summary>
        /// Unregisters a slot domain.
        /// </summary>
        /// <param name="slot">The slot domain to be detached.</param>
        /// <returns><c>True</c> if slot was successfully unregistered, <c>false</c> otherwise.</returns>
        public bool RemoveLogicalSlot(Slot slot)
        {
            PriroraAssert.Assert(slot != null);
            var slotAddress = slot.Address;
            // Only logical slots are removed; any other slot gives false without touching the
            // registry.
            if (!IsLogicalSlot(slotAddress))
            {
                return false;
            }
            // Deregister returns what it removed, so zero means a valid logical slot could not be
            // removed.
            if (DomainsManager.Deregister(new[] { slotAddress }).Count == 0)
            {
                throw new System.InvalidOperationException("Valid slot domain could not be de-registered");
            }
            return true;
        }

        IEnumerable<Domain> GetSlots(SubHost subHost)
        {
            return DomainsManager.GetSubDomains(subHost.Address, RoutingAssignerArgs.IoStyle.None, Signals.None);
        }

        #region private variables

        readonly XmlFileLoader subHostManager;

        #endregion
    }
}
