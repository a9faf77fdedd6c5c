/*
 * Manages the slot domains that sit under logicals sub-hosts. Slots are found through the sub-host
 * manager, added under the sub-host for a device's owning host at the next free index, and removed
 * by deregistering their address.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// Provides access to Io slots
    /// </summary>
    internal sealed class LogicalsSlotManager : DomainsManagerAccessor
    {
        private readonly LogicalsSubHostManager subHostManager;

        internal LogicalsSlotManager(LogicalsSubHostManager subHostManager)
        {
            this.subHostManager = subHostManager;
        }

        public Slot[] Slots
        {
            // Cast throws if any sub-domain of a sub-host is not a Slot.
            get { return subHostManager.SubHosts.SelectMany(z => DomainsManager.GetSubDomains(z.Address)).Cast<Slot>().ToArray(); }
        }

        public bool IsSlotRegistered(Address address)
        {
            return address.IsSlot && GetSlot(address) != null;
        }

        public Slot GetSlot(Address address)
        {
            // The sub-host part of a slot address carries the owning host's ID value, matching
            // GetSubHostAddress. An address whose sub-host is not registered yields null.
            HostID ioHostId = new HostID(address.SubHost);
            if (subHostManager.GetSubHost(ioHostId) == null) return null;
            return DomainsManager.GetDomain(address) as Slot;
        }

        /// <summary>
        /// Attempts to add a new slot domain
        /// </summary>
        /// <param name="logicalDevice">The logicals domain to use for the slot device arrangement</param>
        /// <returns>The new slot domain</returns>
        public Slot AddSlot(LogicalDevice logicalDevice)
        {
            SubHost parentSubHost = subHostManager.GetSubHost(logicalDevice.OwningHostId, createIfNecessary: true);
            if (parentSubHost == null) throw new InvalidOperationException("Failed to recover logicals sub-host domain");
            // Takes the lowest index from 1 to 65534 that the sub-host's existing slots do not
            // use. If every index is taken, the result is 0 and no Slot is built.
            UInt16 slotDomainIndex = DomainsManager.GetNextSubDomainIndex(parentSubHost);
            var newSlotDomain = slotDomainIndex != 0 ? new Slot(parentSubHost, slotDomainIndex, logicalDevice.Name, PRIRORA.NetworkTypes.IODevice.Arrangement.Logicals) : null;
            var registered = DomainsManager.RegisterDomain(newSlotDomain);
            if (!registered) throw new InvalidOperationException("Failed to register new slot domain");
            return newSlotDomain;
        }

        public bool RemoveSlot(Slot slot)
        {
            var slotAddress = slot.Address;
            if (!IsSlotRegistered(slotAddress)) return false;
            var deregisteredDomains = DomainsManager.Deregister(slotAddress);
            // A slot that passed the registration check but yields no deregistered domains is
            // treated as an error instead of returning false.
            if (deregisteredDomains.Count == 0) throw new InvalidOperationException("Valid slot domain could not be deregistered");
            return true;
        }
    }
}
