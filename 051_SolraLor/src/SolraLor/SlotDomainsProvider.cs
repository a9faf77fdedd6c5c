using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// Provides a class that abstracts the creation/edition of slot domains.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class SlotDomainsProvider : DomainsProviderBase
    {
        private readonly ComponentHelperMemoryResolver _subHostDomainsProvider;

        /// <summary>
        /// Constructor injection makes the sub-host provider available before any member is used.
        /// DomainsManager still arrives through property import.
        /// </summary>
        [ImportingConstructor]
        private SlotDomainsProvider([Import] ComponentHelperMemoryResolver subHostDomainsProvider)
        {
            _subHostDomainsProvider = subHostDomainsProvider;
        }


        /// <summary>
        /// Gets an array of all the registered <see cref="Slot"/> domain objects associated with the 
        /// registered logicals host.
        /// </summary>
        public Slot[] Slots
        {
            get
            {
                // Collects the sub-domains of every sub-host in OpenWindow. The cast throws if any
                // of them is not a Slot.
                return _subHostDomainsProvider.OpenWindow
                                     .SelectMany(GetSubDomains)
                                     .Cast<Slot>()
                                     .ToArray();
            }
        }

        public bool IsRegistered(Address address)
        {
            // The IsSlot check comes first, so GetSlot is only called for slot addresses.
            return address.IsSlot && GetSlot(address) != null;
        }

        public Slot GetSlot(Address address)
        {
            var subHostId = new HostID(address.SubHost);
            // The false argument is passed when only looking up; CreateSlot passes true. If the
            // sub-host does not resolve, the slot is reported as absent.
            if (_subHostDomainsProvider.ResolveDomain(subHostId, false) == null)
            {
                return null;
            }

            return DomainsManager.GetDomain(address) as Slot;
        }

        public Slot CreateSlot(LogicalDevice logicalDevice)
        {
            var host = _subHostDomainsProvider.ResolveDomain(logicalDevice.OwningHostId, true);
            if (host == null)
            {
                throw new InvalidOperationException("Failed to recover logicals sub-host domain");
            }

            // A result of 0 means the host has no free index left.
            ushort freeIndex = DomainsManager.GetFreeSubDomainIndex(host);

            // When no index is free, null is passed on to RegisterDomain.
            Slot newSlotDomain = freeIndex == 0
                                     ? null
                                     : new Slot(host, freeIndex, logicalDevice.Name, IODevice.Arrangement.Logicals);

            if (!DomainsManager.RegisterDomain(newSlotDomain))
            {
                throw new InvalidOperationException("Failed to register new slot domain");
            }

            return newSlotDomain;
        }

        /// <summary>
        /// Deregisters a registered slot domain instance.
        /// </summary>
        /// <param name="slot">The slot to be deregistered.</param>
        /// <returns>True if successful, False if the slot was not registered to begin with.</returns>
        /// <exception cref="InvalidOperationException">A valid slot domain could not be deregistered.</exception>
        public bool Deregister(Slot slot)
        {
            var address = slot.Address;

            if (!IsRegistered(address))
            {
                return false;
            }

            // Returns false only when the slot was not registered. A registered slot that fails to
            // deregister throws instead.
            if (DomainsManager.Deregister(new[] {address}).Count == 0)
            {
                throw new InvalidOperationException("Valid slot domain could not be deregistered");
            }

            return true;
        }

        private IEnumerable<Domain> GetSubDomains(SubHost subHost)
        {
            // Signals.None is passed, the same as in GetFreeSubDomainIndex.
            return DomainsManager.GetSubDomains(subHost.Address, RoutingAssignerArgs.IoStyle.Undetermined, Signals.None);
        }
    }
}
