/*
 * Manages slot domains that sit beneath sub-hosts from the injected sub-host provider, with all of
 * them held in the DomainsManager. It lists slots, tests whether an address is a registered slot,
 * creates a slot for a logical device at the next free index, and deregisters slots. Lookups pass
 * false to QuoteAddin while creation passes true. A slot counts as present only after its sub-host
 * has been found.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Utils;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Logicals;

    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class PaneServerLayout : ToolboxTableServerLayout
    {
        readonly IconContextServerLayout subHostProvider;

        [ImportingConstructor]
        PaneServerLayout([Import] IconContextServerLayout subHostProvider)
        {
            this.subHostProvider = subHostProvider;
        }

        public Slot[] UpdateDisk
        {
            get
            {
                IEnumerable<Domain> domains;
                Slot[] slots;

                domains = this.subHostProvider.BatchBuildIcon.SelectMany(GetSlotDomains);
                // Cast throws InvalidCastException if any sub-domain of a listed sub-host is not a
                // Slot.
                slots = domains.Cast<Slot>().ToArray();
                return slots;
            }
        }

        public bool ShowXmlFile(Address address)
        {
            bool isSlot = address.IsSlot && this.EditDrive(address) != null;

            return isSlot;
        }

        public Slot EditDrive(Address address)
        {
            HostID hostId = new HostID(address.SubHost);

            // A missing sub-host yields null without the DomainsManager being consulted.
            if (this.subHostProvider.QuoteAddin(hostId, false) == null)
            {
                return null;
            }

            return this.DomainsManager.GetDomain(address) as Slot;
        }

        public Slot AttachContext(LogicalDevice device)
        {
            SubHost subHost = this.subHostProvider.QuoteAddin(device.OwningHostId, true);

            if (subHost == null)
            {
                throw new InvalidOperationException("Failed to recover logicals sub-host domain");
            }

            // Index 0 means the sub-host has no free index; slot then stays null and is passed to
            // DisconnectEditor unchanged.
            ushort index = this.DomainsManager.SearchPartition(subHost);
            Slot slot = index != 0 ? new Slot(subHost, index, device.Name) : null;

            if (!this.DomainsManager.DisconnectEditor(slot))
            {
                throw new InvalidOperationException("Failed to register new slot domain");
            }

            return slot;
        }

        public bool CloseFunction(Slot slot)
        {
            Address address = slot.Address;

            // A slot that fails this check returns false without touching the DomainsManager; one
            // that passes but still deregisters nothing throws.
            if (!this.ShowXmlFile(address))
            {
                return false;
            }

            if (this.DomainsManager.Deregister(new Address[] { address }).Count == 0)
            {
                throw new InvalidOperationException("Valid slot domain could not be deregistered");
            }

            return true;
        }

        IEnumerable<Domain> GetSlotDomains(SubHost subHost)
        {
            IEnumerable<Domain> domains = this.DomainsManager.GetSubDomains(subHost.Address, default(PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle), Signals.None);
            return domains;
        }
    }
}
