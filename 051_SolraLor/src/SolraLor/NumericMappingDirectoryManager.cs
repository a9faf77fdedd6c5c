/*
 * Manages the tree of sub-hosts and slots under the logicals host through the shared domains
 * manager. MethodManagerDirectoryManager finds or creates one sub-host per owning HostID under the
 * logicals host. SelectionTypeDirectoryManager uses it to list, look up, create and deregister the
 * logical slots beneath those sub-hosts, and PartitionSettingsDirectoryManager picks the lowest
 * free slot index for a new slot.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolraLor
{
    internal static class PartitionSettingsDirectoryManager
    {
        public static ushort AttachComponent(this DomainsManager domainsManager, Domain parent)
        {
            var usedIndexes = domainsManager.GetSubDomains(parent.Address, IoStyle.Logical, Signals.None)
                .Select(subDomain => subDomain.Index)
                .ToArray();

            var candidateIndexes = Enumerable.Range(1, 0xFFFE)
                .Select(index => (ushort)index);

            // Returns the lowest unused index from 1 to 65534: with 1, 2 and 4 taken it returns 3.
            // When every index is taken, FirstOrDefault yields 0.
            return candidateIndexes.Except(usedIndexes).FirstOrDefault();
        }
    }

    internal sealed class SelectionTypeDirectoryManager : GroupEventArgsDirectoryManager
    {
        private readonly MethodManagerDirectoryManager subHosts;

        internal SelectionTypeDirectoryManager(MethodManagerDirectoryManager subHosts)
        {
            this.subHosts = subHosts;
        }

        public Slot[] UncheckQueue
        {
            get
            {
                // Every logical sub-domain of every sub-host is cast to Slot, so this throws if
                // any of them is not a Slot.
                return subHosts.RebuildAssembly.SelectMany(GetSlots)
                    .Cast<Slot>()
                    .ToArray();
            }
        }

        public bool QuoteProject(Address logicalDeviceSlotAddress)
        {
            // Checking IsSlot first keeps non-slot addresses away from the assertion in
            // SearchProject.
            return logicalDeviceSlotAddress.IsSlot && SearchProject(logicalDeviceSlotAddress) != null;
        }

        public Slot SearchProject(Address logicalDeviceSlotAddress)
        {
            PriroraAssert.Assert(logicalDeviceSlotAddress.IsSlot, "logicalDeviceSlotAddress.IsSlot");

            var hostId = new HostID(logicalDeviceSlotAddress.SubHost);
            // Without the create flag, a missing sub-host yields null and is not created. A domain
            // that exists but is not a Slot also yields null.
            var subHost = subHosts.SortDevice(hostId);
            if (subHost == null)
            {
                return null;
            }

            return DetachPackage.GetDomain(logicalDeviceSlotAddress) as Slot;
        }

        public Slot CleanNetwork(LogicalDevice logicalDevice)
        {
            PriroraAssert.Assert(logicalDevice != null, "logicalDevice != null");

            // Unlike SearchProject, this call creates the owning host's sub-host when it is
            // absent.
            var subHost = subHosts.SortDevice(logicalDevice.OwningHostId, true);
            if (subHost == null)
            {
                throw new InvalidOperationException("Failed to recover logicals sub-host domain");
            }

            var slotIndex = DetachPackage.AttachComponent(subHost);

            // The slot is named after the logical device. An index of 0 means no free index was
            // found and leaves slot null.
            var slot = slotIndex != 0 ?
                new Slot(subHost, slotIndex, logicalDevice.Name, Arrangement.Logical) : null;

            if (!DetachPackage.RegisterDomain(slot))
            {
                throw new InvalidOperationException("Failed to register new slot domain");
            }

            return slot;
        }

        public bool ViewPlugin(Slot slot)
        {
            PriroraAssert.Assert(slot != null);

            var slotAddress = slot.Address;

            if (!QuoteProject(slotAddress))
            {
                return false;
            }

            // An existing slot whose deregistration removes nothing is treated as an error, not as
            // a false result.
            if (DetachPackage.Deregister(slotAddress)
                .Count == 0)
            {
                throw new InvalidOperationException("Valid slot domain could not be de-registered");
            }

            return true;
        }

        private IEnumerable<Domain> GetSlots(SubHost subHost)
        {
            return DetachPackage.GetSubDomains(subHost.Address, IoStyle.Logical, Signals.None);
        }
    }

    internal sealed class MethodManagerDirectoryManager : GroupEventArgsDirectoryManager
    {
        private readonly StreamServiceDirectoryManager logicalsHost;

        internal MethodManagerDirectoryManager(StreamServiceDirectoryManager logicalsHost)
        {
            this.logicalsHost = logicalsHost;
        }

        public SubHost[] RebuildAssembly
        {
            get
            {
                var subDomains = DetachPackage.GetSubDomains(logicalsHost.PublishPartition, IoStyle.Logical, Signals.None);
                return subDomains.Cast<SubHost>()
                    .ToArray();
            }
        }

        public Address QuoteGroup(HostID hostId)
        {
            // A sub-host address combines the logicals host's HostID with the raw hostId value.
            // For example, hostId value 7 gives an address under the logicals host carrying 7,
            // which CreateSubHost reuses as the sub-host index.
            return new Address(logicalsHost.PublishPartition.HostID, hostId.Value);
        }

        public SubHost SortDevice(HostID hostId, bool create = false)
        {
            var subHostAddress = QuoteGroup(hostId);
            SubHost subHost;
            if ((subHost = DetachPackage.GetDomain(subHostAddress) as SubHost) != null)
            {
                return subHost;
            }

            return create ? CreateSubHost(hostId) : null;
        }

        private SubHost CreateSubHost(HostID hostId)
        {
            var subHostIndex = QuoteGroup(hostId)
                .SubHost;

            var subHostName = hostId.ToString();

            // Reading LogicalsHost throws if the logicals host is not registered. A failed
            // registration also throws, so a returned sub-host is one that RegisterDomain
            // accepted.
            var subHost = new SubHost(logicalsHost.LogicalsHost, subHostIndex, subHostName);
            if (!DetachPackage.RegisterDomain(subHost))
            {
                throw new InvalidOperationException();
            }

            return subHost;
        }
    }
}
