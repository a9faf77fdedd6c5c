/*
 * Manages the slot domains that stand for logical devices, one level below the logical sub-hosts.
 * Each slot sits under the sub-host whose index is its owner's host id value. Slots enumerates the
 * sub-domains of every logical sub-host. Registration picks a free slot index, creating the
 * sub-host first if needed, and deregistration first checks the slot is still registered.
 */
using SolraLor;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.Logicals
{
    internal sealed class LogicalSlotsProvider : DomainsManagerUser
    {
        private readonly LogicalSubHostsProvider m_upperService;

        internal LogicalSlotsProvider(LogicalSubHostsProvider logicalHostsService)
        {
            m_upperService = logicalHostsService;
        }

        public Domains.Slot[] Slots
        {
            get
            {
                // Cast throws InvalidCastException if any sub-host child is not a Slot.
                return m_upperService.SubHosts.SelectMany(GetSubHostSlots).
                    Cast<Domains.Slot>().ToArray();
            }
        }

        public bool IsSlotRegistered(Address logicalDeviceSlotAddress)
        {
            return logicalDeviceSlotAddress.IsSlot && GetSlot(logicalDeviceSlotAddress) != null;
        }

        public Domains.Slot GetSlot(Address logicalDeviceSlotAddress)
        {
            PriroraAssert.Assert(logicalDeviceSlotAddress.IsSlot, "logicalDeviceSlotAddress.IsSlot");
            // The slot address's SubHost part is read back as a host id. This mirrors
            // GetSubHostAddress, which places the host id value in the sub-host position.
            var hostId = new HostID(logicalDeviceSlotAddress.SubHost);
            // A missing sub-host gives null without being created, since false is passed.
            if (m_upperService.GetSubHost(hostId, false) == null)
            {
                return null;
            }

            return DomainsManager.GetDomain(logicalDeviceSlotAddress) as Domains.Slot;
        }

        public Domains.Slot RegisterSlot(LogicalDevice logicalDevice)
        {
            PriroraAssert.Assert(logicalDevice != null, "logicalDevice != null");

            var logicalSubHost = m_upperService.GetSubHost(logicalDevice.OwningHostId, true);
            if (logicalSubHost == null)
            {
                throw new InvalidOperationException("Failed to recover logicals sub-host domain");
            }

            // A returned index of 0 is treated as no free index, and no Slot is constructed.
            var slotIndex = SubDomainIndexExtensions.GetFreeSubDomainIndex(DomainsManager, logicalSubHost);
            var logicalDeviceSlot = slotIndex != 0 ?
                new Domains.Slot(logicalSubHost, slotIndex, logicalDevice.Name, Arrangement.Dynamic) : null;

            // A refused registration throws instead of returning null, so callers either get a
            // registered slot or an exception.
            if (!DomainsManager.RegisterDomain(logicalDeviceSlot))
            {
                throw new InvalidOperationException("Failed to register new slot domain");
            }
            return logicalDeviceSlot;
        }

        public bool DeregisterSlot(Domains.Slot logicalDeviceSlot)
        {
            PriroraAssert.Assert(logicalDeviceSlot != null);

            var address = logicalDeviceSlot.Address;

            // An unregistered slot returns false. The exception is kept for a registered slot that
            // the manager then fails to remove.
            if (!IsSlotRegistered(address))
            {
                return false;
            }
            if (DomainsManager.Deregister(new[] { address }).Count == 0)
            {
                throw new InvalidOperationException("Valid slot domain could not be de-registered");
            }
            return true;
        }

        private IEnumerable<Domains.Domain> GetSubHostSlots(Domains.SubHost logicalSubHost)
        {
            return DomainsManager.GetSubDomains(logicalSubHost.Address);
        }
    }
}
