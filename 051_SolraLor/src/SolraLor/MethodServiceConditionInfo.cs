/*
 * Creates, looks up, lists and removes slot domains beneath sub-host domains, which it reaches
 * through the imported sub-host provider while the inherited DomainsManager does the registering.
 * An address counts as a slot only when its sub-host can be recovered from that provider and the
 * domains manager holds a Slot there. Creation takes the lowest free child index of the sub-host
 * and throws if registration fails; removal first checks the slot is known and throws only if a
 * known slot cannot be deregistered.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;
using NetIoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace SolraLor
{
    /// <summary>
    /// Convenience class for domain deployment service which loads and initializes slot domains
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class MethodServiceConditionInfo : DeploymentServiceConditionInfo
    {
        private readonly PcitureStreamConditionInfo subHostDomainsProvider;

        /// <summary>
        /// Initializes a new instance of the slot domain provider.
        /// </summary>
        [ImportingConstructor]
        private MethodServiceConditionInfo([Import] PcitureStreamConditionInfo subHostProvider)
        {
            subHostDomainsProvider = subHostProvider;
        }

        /// <summary>
        /// Gets all slot domains registered beneath the known sub-host domains
        /// </summary>
        public Slot[] ClosePage
        {
            get
            {
                // Cast<Slot> is a cast, not a filter, so any sub-domain of a sub-host that is not
                // a Slot makes this throw.
                return subHostDomainsProvider.ViewCommand.SelectMany(GetSlotDomains).Cast<Slot>().ToArray();
            }
        }

        public bool NavigateCondition(Address address)
        {
            return address.IsSlot && SaveStore(address) != null;
        }

        public Slot SaveStore(Address address)
        {
            var hostId = new HostID(address.SubHost);
            // The sub-host is checked first, so an address under an unknown sub-host yields null
            // without querying the domains manager.
            if (subHostDomainsProvider.DisconnectEmulator(hostId, false) == null)
            {
                return null;
            }

            return DomainsManager.GetDomain(address) as Slot;
        }

        public Slot ToggleContext(LogicalDevice logicalDevice)
        {
            SubHost subhost = subHostDomainsProvider.DisconnectEmulator(logicalDevice.OwningHostId, true);
            if (subhost == null)
            {
                throw new System.InvalidOperationException("Failed to recover logicals sub-host domain");
            }

            // Lowest index from 1 to 65534 not used by a child of the sub-host, e.g. children at 1
            // and 3 give 2; 0 when all are taken, leaving slot null.
            ushort index = DomainsManager.ProcessPlugin(subhost);

            var slot = index != 0
                           ? new Slot(subhost, index, logicalDevice.Name, Arrangement.LogicalSC)
                           : null;

            if (!DomainsManager.RegisterDomain(slot))
            {
                throw new System.InvalidOperationException("Failed to register new slot domain");
            }

            return slot;
        }

        public bool OrderWindow(Slot slot)
        {
            Address address = slot.Address;
            if (!NavigateCondition(address))
            {
                return false;
            }

            // After the check above, a zero count means a slot that was found could not be
            // removed, hence the exception instead of false.
            if (DomainsManager.Deregister(new[] { address }).Count == 0)
            {
                throw new System.InvalidOperationException("Valid slot domain could not be deregistered");
            }

            return true;
        }

        private IEnumerable<Domain> GetSlotDomains(SubHost subHost)
        {
            return DomainsManager.GetSubDomains(subHost.Address, default(NetIoStyle), Signals.None);
        }
    }
}
