/*
 * Manages slot domains under sub-hosts through the shared DomainsManager, finding sub-hosts
 * through the injected DeviceSettingsRegistryTree. SelectMenu creates and registers a slot for a
 * logical device at its sub-host's first free index. QuoteDisk and ProcessNetwork check that an
 * address names a registered slot, and DisposeTemplate deregisters a slot that passes that check.
 * DisposeDirectory lists the hardware-input sub-domains of every sub-host as slots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;

using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;


namespace SolraLor
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class FormProviderRegistryTree : FormSettingsRegistryTree
    {
        //
        // Fields
        //
        private readonly DeviceSettingsRegistryTree _subHostDomainsProvider;

        [ImportingConstructor]
        private FormProviderRegistryTree([Import] DeviceSettingsRegistryTree subHostDomainsProvider)
        { _subHostDomainsProvider = subHostDomainsProvider; }

        //
        // Properties
        //
        public Slot[] DisposeDirectory =>
            _subHostDomainsProvider.CopyBookmark.SelectMany(GetSubHostDomains).Cast<Slot>().ToArray();

        //
        // Methods
        //
        public bool ProcessNetwork(Address address) { return address.IsSlot && QuoteDisk(address) != null; }

        public Slot QuoteDisk(Address address)
        {
            // A null sub-host lookup makes the address invalid before the domain itself is
            // fetched; this lookup passes false, while SelectMenu passes true.
            HostID              hostID = new HostID(address.SubHost);
            if( _subHostDomainsProvider.ListMemory(hostID, false) == null ) { return null; }

            return DomainsManager.GetDomain(address) as Slot;
        }

        public Slot SelectMenu(LogicalDevice logicalDevice)
        {
            SubHost block = _subHostDomainsProvider.ListMemory(logicalDevice.OwningHostId,
                                                               true);

            if( block == null )
            {
                throw new InvalidOperationException("Failed to recover logicals sub-host domain");
            }

            // A result of 0 means every index from 1 to 65534 is taken, which leaves block1 null.
            ushort   componentIndex = DomainsManager.DetachBookmark(block);
            Slot block1 = componentIndex != 0
                ? new Slot(block, componentIndex, logicalDevice.Name,
                           Arrangement.Logical)
                : null;

            if( DomainsManager.FormatQueue(block1)) return block1;
            throw new InvalidOperationException("Failed to register new slot domain");
        }

        public bool DisposeTemplate(Slot slot)
        {
            Address address = slot.Address;

            if( !ProcessNetwork(address) ) return false;
            // The address has already passed ProcessNetwork at this point, so an empty
            // deregistration result is raised as an error rather than returned as false.
            if( DomainsManager.Deregister(new[] { address }).Count == 0 )
            {
                throw new InvalidOperationException(
                    "Valid slot domain could not be deregistered");
            }

            return true;
        }

        private IEnumerable<Domain> GetSubHostDomains(SubHost subHost)
        { return DomainsManager.GetSubDomains(subHost.Address, IoStyle.HardwareInput, Signals.None); }

    }
}
