/*
 * Holds a one-to-one pairing of addresses, checks each address against a domain container, and
 * answers which domain an address is paired with. Every pair is stored twice, mapped to actual in
 * mappings and actual to mapped in reverseMappings, and the two dictionaries are only changed
 * together. The checks on insert keep any address from joining more than one pair. Adding a pair
 * raises currentTimer and removing one raises pathAvailable. No locking is done here; the wrapping
 * classes take a shared ReaderWriterLockSlim around their calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;

namespace SolraLor
{
    internal sealed class PaneSiteOutlineAttribute
    {
        internal static readonly SeverityTraceSource lockCache = Domain.fontEnabledAnduserDataMap;

        /// <summary>
        /// Keys are mapped addresses and values are actual ones; reverseMappings holds each entry
        /// flipped.
        /// </summary>
        private readonly Dictionary<Address, Address> mappings;
        private readonly Dictionary<Address, Address> reverseMappings;
        private readonly IContainsDomains domains;

        /// <summary>
        /// A new dictionary is built on each read, so callers cannot change the stored pairs
        /// through it.
        /// </summary>
        public Dictionary<Address, Address> OpenCondition { get { return new Dictionary<Address, Address>(mappings); } }

        public PaneSiteOutlineAttribute(IContainsDomains domains)
        {
            this.domains = domains;

            mappings = new Dictionary<Address, Address>();
            reverseMappings = new Dictionary<Address, Address>();
        }

        /// <summary>
        /// Copies the pairs but not the event subscribers, so the copy starts with no handlers.
        /// </summary>
        public PaneSiteOutlineAttribute(PaneSiteOutlineAttribute source)
        {
            domains = source.domains;

            mappings = new Dictionary<Address, Address>(source.mappings);
            reverseMappings = new Dictionary<Address, Address>(source.reverseMappings);
        }

        /// <summary>
        /// Keeps the source's pairs but resolves future lookups against the given container, where
        /// the copied addresses need not have domains.
        /// </summary>
        public PaneSiteOutlineAttribute(IContainsDomains domains, PaneSiteOutlineAttribute source)
        {
            this.domains = domains;

            this.mappings = new Dictionary<Address, Address>(source.mappings);
            reverseMappings = new Dictionary<Address, Address>(source.reverseMappings);
        }

        public bool ResolveOutline(Address mappedAddress, Address actualAddress)
        {
            PaneSiteOutlineAttribute.lockCache.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", mappedAddress, actualAddress);

            // Check addresses are registered
            var domain = this.domains.Get(mappedAddress);
            // Both domains must exist at mapping time; Unmap later removes a pair without needing
            // them.
            if (domain == null)
            {
                PaneSiteOutlineAttribute.lockCache.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", mappedAddress, actualAddress, mappedAddress);
                return false;
            }
            
            var parentDomain = this.domains.Get(actualAddress);
            if (parentDomain == null)
            {
                PaneSiteOutlineAttribute.lockCache.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", mappedAddress, actualAddress, actualAddress);
                return false;
            }

            // Check we don't already have this address mapped in either direction
            if (this.mappings.ContainsKey(mappedAddress) || this.reverseMappings.ContainsKey(mappedAddress))
            {
                PaneSiteOutlineAttribute.lockCache.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", mappedAddress, actualAddress, mappedAddress);
                return false;
            }

            // Checking both dictionaries for both addresses keeps the pairing one-to-one: with
            // A->B stored, mapping B->C, C->A or A->C all fail.
            if (this.mappings.ContainsKey(actualAddress) || this.reverseMappings.ContainsKey(actualAddress))
            {
                PaneSiteOutlineAttribute.lockCache.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", domain, parentDomain, parentDomain);
                return false;
            }

            PaneSiteOutlineAttribute.lockCache.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", domain, parentDomain);
            // Both entries are written together so the two dictionaries stay mirror images.
            this.mappings[mappedAddress] = actualAddress;
            this.reverseMappings[actualAddress] = mappedAddress;

            // The event args carry the mapped domain first and the actual domain second.
            OnMapped(new MappingEventArgs(domain, parentDomain));

            return true;
        }

        public List<Address> BuildMethod(Dictionary<Address, Address> redirections)
        {
            // The where clause performs each mapping as a side effect, and ToList forces every
            // pair to be tried. The result is the keys that were refused, in the dictionary's
            // enumeration order. Order decides conflicts: of A->B and C->B, whichever is tried
            // first is stored and the other key is returned.
            return (from pair in redirections
                    let mappedAddress = pair.Key
                    let reverseMappedAddress = pair.Value
                    where !ResolveOutline(mappedAddress, reverseMappedAddress)
                    select mappedAddress).ToList();
        }

        public Domain EditTextFile(Address address)
        {
            // An unmapped address falls back to its own domain. A mapped one yields the domain at
            // its actual address, which is null if the container has none there.
            if (!mappings.ContainsKey(address))
                return this.domains.Get(address);

            return this.domains.Get(mappings[address]);
        }

        public Domain DetachDirectory(Address address)
        {
            // Mirror of EditTextFile over reverseMappings: an actual address yields its mapped
            // partner's domain.
            if (!reverseMappings.ContainsKey(address))
                return this.domains.Get(address);

            return this.domains.Get(reverseMappings[address]);
        }

        public bool SaveAssembly(Address mappedAddress)
        {
            var success = false;

            Address address;
            // The address is looked up on both sides. Under the one-to-one rule at most one branch
            // matches, except for a self-pair A->A, which the first branch removes entirely.
            if (mappings.TryGetValue(mappedAddress, out address))
            {
                Unmap(mappedAddress, address);
                success = true;
            }

            Address parentAddress;
            if (reverseMappings.TryGetValue(mappedAddress, out parentAddress))
            {
                Unmap(parentAddress, mappedAddress);
                success = true;
            }

            // False when the address was in no pair; no event is raised then.
            return success;
        }

        internal Dictionary<Address, Address> CloseAssistant()
        {
            // Another copy, like OpenCondition, built by enumerating the pairs.
            return mappings.ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        private void Unmap(Address mappedAddress, Address actualAddress)
        {
            PaneSiteOutlineAttribute.lockCache.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", mappedAddress, actualAddress);

            // Remove domains regardless of whether said domain is registered
            this.mappings.Remove(mappedAddress);
            // Entries are removed before the domains are checked, so the pair goes even when a
            // domain has left the container; in that case no pathAvailable is raised.
            this.reverseMappings.Remove(actualAddress);

            var domain = this.domains.Get(mappedAddress);
            var parentDomain = this.domains.Get(actualAddress);

            if (domain != null && parentDomain != null)
                OnUnmapped(new MappingEventArgs(domain, parentDomain));
        }

        public event EventHandler<MappingEventArgs> currentTimer;

        private void OnMapped(MappingEventArgs args)
        {
            // The local copy means a handler removed between the null check and the call cannot
            // cause a null invocation.
            var couldMap = currentTimer;
            if (couldMap != null)
                couldMap(this, args);
        }

        public event EventHandler<MappingEventArgs> pathAvailable;

        private void OnUnmapped(MappingEventArgs args)
        {
            var unmapped = pathAvailable;
            if (unmapped != null)
                unmapped(this, args);
        }
    }
}
