/*
 * Manages logical-device slot domains, each registered under a sub-host obtained from
 * LogicalSubHostsManager. Lookups first confirm that the sub-host exists, then fetch the slot from
 * the DomainsManager. Creation gets or creates the sub-host for the device's owning host, picks
 * the lowest unused index and registers a new Slot; removal deregisters it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Logicals
{
    /// <summary>
    /// This helper class manages individual logical device slots in SubHost domains
    /// </summary>
    sealed class LogicalSlotsManager : DomainsManagerUser
    {
        readonly LogicalSubHostsManager _subHostsManager;

        internal LogicalSlotsManager(LogicalSubHostsManager subHostsManager)
        {
            _subHostsManager = subHostsManager;
        }

        public Slot[] Slots
        {
            get
            {
                // Flattens the sub-domains of every sub-host; Cast throws if any of them is not a
                // Slot.
                return _subHostsManager.SubHosts.SelectMany(GetSubHostDomains).Cast<Slot>().ToArray();
            }
        }

        public bool IsRegisteredSlot(Address logicalDeviceSlotAddress)
        {
            // IsSlot is checked first, so GetSlot's assertion is never reached for non-slot
            // addresses.
            return logicalDeviceSlotAddress.IsSlot && GetSlot(logicalDeviceSlotAddress) != null;
        }

        public Slot GetSlot(Address logicalDeviceSlotAddress)
        {
            PriroraAssert.Assert(logicalDeviceSlotAddress.IsSlot, "logicalDeviceSlotAddress.IsSlot");
            var hostId = new HostID(logicalDeviceSlotAddress.SubHost);
            // The address's sub-host part is treated as a HostID; a missing sub-host, or a domain
            // that is not a Slot, gives null.
            return _subHostsManager.GetSubHost(hostId) != null ? DomainsManager.GetDomain(logicalDeviceSlotAddress) as Slot : null;
        }

        public Slot CreateSlot(LogicalDevice logicalDevice)
        {
            PriroraAssert.Assert(logicalDevice != null, "logicalDevice != null");
            var host = _subHostsManager.GetSubHost(logicalDevice.OwningHostId, true);
            if (host == null)
            {
                throw new InvalidOperationException("Failed to recover logicals sub-host domain");
            }
            // This is the lowest index not used by the sub-host's existing sub-domains, or 0 when
            // none is free.
            var newSlotIndex = SubDomainIndexExtensions.GetFreeSubDomainIndex(DomainsManager, host);
            var newSlot = newSlotIndex != 0 ? new Slot(host, newSlotIndex, logicalDevice.Name, Arrangement.Dynamic) : null;
            if (!DomainsManager.RegisterDomain(newSlot))
            {
                throw new InvalidOperationException("Failed to register new slot domain");
            }
            return newSlot;
        }

        public bool RemoveSlot(Slot slot)
        {
            PriroraAssert.Assert(slot != null);
            var address = slot.Address;
            if (!IsRegisteredSlot(address))
            {
                return false;
            }
            // A slot that passed the registration check but yields no deregistered entries is
            // treated as an inconsistent state.
            if (DomainsManager.Deregister(address).Count == 0)
            {
                throw new System.InvalidOperationException("Valid slot domain could not be de-registered");
            }
            return true;
        }

        IEnumerable<Domain> GetSubHostDomains(SubHost subHost)
        {
            return DomainsManager.GetSubDomains(subHost.Address);
        }
    }
}
