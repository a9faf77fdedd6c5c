/*
 * Manages slots, which are domains registered beneath the logical sub-hosts. Sub-hosts come from
 * LogicalSubHostsManager, slot indices from GetFreeSubDomainIndex, and registration and removal go
 * through the shared DomainsManager. CreateSlot creates the owning sub-host on demand, whereas
 * GetSlot returns null when the sub-host is absent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    [SuppressMessage("ReSharper", "StyleCop.SA1402")]
    [SuppressMessage("ReSharper", "StyleCop.SA1649")]
    internal sealed class LogicalSlotsManager : DomainManagementBase
    {
        private readonly LogicalSubHostsManager subHostsManager;

        internal LogicalSlotsManager([NotNull] LogicalSubHostsManager subHostsManager)
        {
            this.subHostsManager = subHostsManager;
        }

        [NotNull, JetBrains.Annotations.ItemNotNull]
        public Slot[] Slots => this.subHostsManager.SubHosts.SelectMany(subHost => this.GetSubDomains(subHost)).Cast<Slot>().ToArray();

        public bool IsRegisteredSlot([NotNull] Address address)
        {
            // The IsSlot check runs first, so GetSlot's assertion is reached only for slot
            // addresses; any other address simply yields false.
            return address.IsSlot && this.GetSlot(address) != null;
        }

        [CanBeNull]
        public Slot GetSlot([NotNull] Address logicalDeviceSlotAddress)
        {
            PriroraAssert.Assert(logicalDeviceSlotAddress.IsSlot, "logicalDeviceSlotAddress.IsSlot");

            // The sub-host part of the slot address is read back as a HostID, which mirrors
            // LogicalSubHostsManager placing a HostID's value in that part.
            var hostID = new HostID(logicalDeviceSlotAddress.SubHost);

            if (this.subHostsManager.GetSubHost(hostID) == null)
            {
                return null;
            }

            // The as cast gives null when the address resolves to a domain that is not a Slot.
            return this.DomainsManager.GetDomain(logicalDeviceSlotAddress) as Slot;
        }

        public Slot CreateSlot([NotNull] LogicalDevice logicalDevice)
        {
            PriroraAssert.Assert(logicalDevice != null, "logicalDevice != null");

            // Passing true creates and registers a sub-host for the device's owning host if none
            // exists yet.
            var subHost = this.subHostsManager.GetSubHost(logicalDevice.OwningHostId, true);
            if (subHost == null)
            {
                throw new InvalidOperationException("Failed to recover logicals sub-host domain");
            }

            var index = DomainIndexExtensions.GetFreeSubDomainIndex(this.DomainsManager, subHost);

            // An index of 0 means every index under the sub-host is taken, and in that case no
            // Slot is built.
            var slot = index != 0 ? new Slot(subHost, index, logicalDevice.Name) : null;

            if (!this.DomainsManager.RegisterDomain(slot))
            {
                throw new InvalidOperationException("Failed to register new slot domain");
            }

            return slot;
        }

        public bool RemoveSlot([NotNull] Slot slot)
        {
            PriroraAssert.Assert(slot != null);

            var address = slot.Address;

            if (!this.IsRegisteredSlot(address))
            {
                return false;
            }

            // Deregister returns what it removed. An empty result for an address just confirmed as
            // registered is treated as an inconsistency and thrown.
            if (this.DomainsManager.Deregister(address).Count == 0)
            {
                throw new InvalidOperationException("Valid slot domain could not be de-registered");
            }

            return true;
        }

        private IEnumerable<Domain> GetSubDomains([NotNull] SubHost subHost)
        {
            return this.DomainsManager.GetSubDomains(subHost.Address);
        }
    }
}
