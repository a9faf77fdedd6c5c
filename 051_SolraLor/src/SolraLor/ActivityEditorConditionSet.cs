using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// Provides methods for finding, registering and deregistering logical slot domains.
    /// </summary>
    internal sealed class ActivityEditorConditionSet : VectorQueueConditionSet
    {
        private readonly ActionInvokerConditionSet actionInvokerConditionSet;
        internal ActivityEditorConditionSet(ActionInvokerConditionSet actionInvokerConditionSet)
        {
            this.actionInvokerConditionSet = actionInvokerConditionSet;
        }

        /// <summary>
        /// Gets an array of all registered slot domains in the host.
        /// </summary>
        public Slot[] OrderActivity => actionInvokerConditionSet.DisableClient.SelectMany(GetSubHostSlots).Cast<Slot>().ToArray();

        /// <summary>
        /// Indicates whether a slot registered with the specified address exists.
        /// </summary>
        /// <param name="address">Address of the domain to test for existence.</param>
        /// <returns>Returns true if the addressed domain exists and is a slot domain.</returns>
        public bool ClosePage(Address address) => address.IsSlot && ViewDialog(address) != null;

        /// <summary>
        /// Gets the slot domain registered with the passed address, or null if no slot domain exists at the passed address.
        /// </summary>
        /// <param name="address">Address of the slot domain.</param>
        /// <returns>The domain or null.</returns>
        public Slot ViewDialog(Address address)
        {
            // The sub-host part of the address is used as the HostID to find the owning sub-host.
            // Without that sub-host, null is returned even if a domain exists at the address.
            var hostId = new HostID(address.SubHost);
            return actionInvokerConditionSet.NavigateDomain(hostId) != null ? InsertBuilder.GetDomain(address) as Slot : null;
        }

        /// <summary>
        /// Registers a new slot domain based on a logical device.
        /// </summary>
        /// <param name="logicalDevice">The logical device to base the new slot domain on.</param>
        /// <returns>The newly registered Slot domain.</returns>
        /// <exception cref="System.InvalidOperationException">Failed to recover logicals sub-host domain.</exception>
        /// <exception cref="System.InvalidOperationException">Failed to register new slot domain.</exception>
        public Slot AddXmlFile(LogicalDevice logicalDevice)
        {
            // Creates the owning sub-host on demand, so a new logical device's first slot also
            // registers its sub-host.
            var logicalHost = actionInvokerConditionSet.NavigateDomain(logicalDevice.OwningHostId, true);
            if (logicalHost == null)
            {
                throw new System.InvalidOperationException("Failed to recover logicals sub-host domain");
            }

            ushort slotIndex = InsertBuilder.HideEmulator(logicalHost);
            // An index of 0 means no free index. The slot is then null and is passed to
            // RegisterDomain, which is expected to return false and lead to the exception below.
            var logicalSlot = slotIndex != default ? new Slot(logicalHost, slotIndex, logicalDevice.Name, IODevice.Arrangement.Logical) : null;

            if (!InsertBuilder.RegisterDomain(logicalSlot))
            {
                throw new System.InvalidOperationException("Failed to register new slot domain");
            }

            return logicalSlot;
        }

        /// <summary>
        /// Deregisters the slot domain with the passed address.
        /// </summary>
        /// <param name="logicalSlot">The domain to deregister.</param>
        /// <returns>True if the slot domain was deregistered, false if no such slot domain exists.</returns>
        /// <exception cref="System.InvalidOperationException">Valid slot domain could not be deregistered</exception>
        public bool IncreaseConnection(Slot logicalSlot)
        {
            var address = logicalSlot.Address;
            // Only registered slots are deregistered. Anything else returns false without touching
            // the manager.
            bool isLogicalSlot = ClosePage(address);
            if (!isLogicalSlot)
                return false;

            // Zero deregistered entries for an address just confirmed as a slot is treated as an
            // inconsistency and throws.
            if (InsertBuilder.Deregister(address).Count == 0)
                throw new System.InvalidOperationException("Valid slot domain could not be deregistered");
            return true;
        }

        private IEnumerable<Domain> GetSubHostSlots(SubHost subHost) => InsertBuilder.GetSubDomains(subHost.Address);
    }

    /// <summary>
    /// Provides methods for finding and creating sub-host domains of the logicals host.
    /// </summary>
    internal sealed class ActionInvokerConditionSet : VectorQueueConditionSet
    {
        private readonly PackageFactoryConditionSet logicalsHostProvider;
        internal ActionInvokerConditionSet(PackageFactoryConditionSet packageFactoryConditionSet)
        {
            logicalsHostProvider = packageFactoryConditionSet;
        }

        /// <summary>
        /// Gets the sub-host domains of the logicals host.
        /// </summary>
        /// <returns>Collection of sub-host domains.</returns>
        public SubHost[] DisableClient => InsertBuilder.GetSubDomains(logicalsHostProvider.FormatVector).Cast<SubHost>().ToArray();

        /// <summary>
        /// Returns the relevant host address.
        /// </summary>
        /// <param name="portId">The logical host ID portion of the host address.</param>
        /// <returns>Address of the resolved host.</returns>
        public Address ListPackage(HostID portId) => new Address(logicalsHostProvider.FormatVector.HostID, portId.Value);

        /// <summary>
        /// Gets the domain located at a HostID in the host.
        /// If not found, returns null, or creates the domain if requested.
        /// </summary>
        /// <param name="hostId">The HostID which determines location.</param>
        /// <param name="addDomainIfNotFound">If a domain at the location does not exist, the domain is created. Default is false.</param>
        /// <returns>Domain located at HostID.</returns>
        public SubHost NavigateDomain(HostID hostId, bool addDomainIfNotFound = false)
        {
            var address = ListPackage(hostId);
            var domain = InsertBuilder.GetDomain(address) as SubHost;
            if (domain != null)
                return domain;
            else if (!addDomainIfNotFound)
                return null;

            return AddSubHost(hostId);
        }

        /// <summary>
        /// Adds a new sub-host to the host, resolving its ID from a passed sub-host ID.
        /// </summary>
        /// <param name="subHostId">New sub-host ID (from which the 16-bit index is sourced).</param>
        /// <returns>New <c>SubHost</c> Domain.</returns>
        /// <exception cref="System.InvalidOperationException">If new sub-host domain cannot be registered.</exception>
        private SubHost AddSubHost(HostID subHostId)
        {
            // The index comes from the composed address, so it matches the address NavigateDomain
            // looked up.
            ushort subHostIndex = ListPackage(subHostId).SubHost;
            string subHostName = subHostId.ToString();
            SubHost subHost = new SubHost(logicalsHostProvider.LogicalsHost, subHostIndex, subHostName);
            if (!InsertBuilder.RegisterDomain(subHost))
                throw new System.InvalidOperationException();
            return subHost;
        }
    }
}
