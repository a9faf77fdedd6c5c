/*
 * Keeps a one-to-one table of address affinities over a domain collection, holding forward and
 * reverse dictionaries that are updated together so a pair can be followed from either end.
 * CheckSelection adds a pair only when both addresses resolve to domains and neither address is
 * already in either dictionary. GenerateContext removes a pair given either end. Each accepted
 * pair raises windowHeader and each removed pair raises childContainer. Nothing here takes a lock,
 * so concurrent callers must synchronize externally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Linq;

namespace SolraLor
{
    internal sealed class DeviceHelperConditionInfo
    {
        private readonly Dictionary<Address, Address> forwardMap;                   // A set of address-to-mapped-address mappings in the affinities table.
        private readonly Dictionary<Address, Address> reverseMap;                   // A set of mapped-address-to-address mappings in the affinities table.
        private readonly NodeStreamConditionInfo domains;                // The underlying domain collection

        public DeviceHelperConditionInfo(NodeStreamConditionInfo domains)
        {
            this.domains = domains;

            forwardMap = new Dictionary<Address, Address>();
            reverseMap = new Dictionary<Address, Address>();
        }

        /// <summary>
        /// Copies both dictionaries, so later changes to either instance leave the other untouched;
        /// the domain collection itself is shared.
        /// </summary>
        public DeviceHelperConditionInfo(DeviceHelperConditionInfo source)
        {
            domains = source.domains;
            forwardMap = new Dictionary<Address, Address>(source.forwardMap);
            reverseMap = new Dictionary<Address, Address>(source.reverseMap);
        }

        /// <summary>
        /// Same copy, but bound to a different domain collection; the copied pairs are not
        /// re-checked against it.
        /// </summary>
        public DeviceHelperConditionInfo(NodeStreamConditionInfo domains, DeviceHelperConditionInfo source)
        {
            this.domains = domains;
            forwardMap = new Dictionary<Address, Address>(source.forwardMap);
            reverseMap = new Dictionary<Address, Address>(source.reverseMap);
        }

        internal static readonly SeverityTraceSource activeManager = Domain.urlInitialized;

        /// <summary>
        /// Returns a fresh copy of the forward pairs, so callers can enumerate or edit it without
        /// touching the table.
        /// </summary>
        public Dictionary<Address, Address> NavigateLine => new Dictionary<Address, Address>(forwardMap);

        public bool CheckSelection(Address source, Address target)
        {
            activeManager.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", source, target);
            Domain sourceDomain = domains.Get(source);
            if (sourceDomain == null)
            {
                activeManager.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, source);
                return false;
            }

            Domain targetDomain = domains.Get(target);
            if (targetDomain == null)
            {
                activeManager.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, target);
                return false;
            }

            // Checking both dictionaries keeps every address in at most one pair, as source or as
            // target. With A→B in place, B→C is refused because B is a target, and C→A is refused
            // because A is a source.
            if (forwardMap.ContainsKey(source) || reverseMap.ContainsKey(source))
            {
                activeManager.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", source, target, source);
                return false;
            }

            if (forwardMap.ContainsKey(target) || reverseMap.ContainsKey(target))
            {
                activeManager.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", sourceDomain, targetDomain, targetDomain);
                return false;
            }

            activeManager.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", sourceDomain, targetDomain);
            forwardMap[source] = target;
            reverseMap[target] = source;

            OnMapped(new MappingEventArgs(sourceDomain, targetDomain));

            return true;
        }

        /// <summary>
        /// Tries to register every pair in dictionary enumeration order through FailsToMap, so it
        /// changes the table and raises windowHeader for each success. The returned list holds an
        /// address from each rejected entry. With {A→B, B→C}, all addresses registered and A→B
        /// tried first, A→B is accepted and B→C is refused because B is now a target.
        /// </summary>
        public List<Address> ListPane(Dictionary<Address, Address> mappings)
        {
            return mappings
                .Select(pair => new SymbolHelperConditionInfo<KeyValuePair<Address, Address>, Address>(pair, pair.Key))
                .Select(addressPair => new NetworkScopeConditionInfo<SymbolHelperConditionInfo<KeyValuePair<Address, Address>, Address>, Address>(addressPair, addressPair.pair.Value))
                .Where(FailsToMap)
                .Select(entry => entry.bm().mappedAddress)
                .ToList();
        }

        /// <summary>
        /// Translates forward: a mapped source yields its target's domain, and any other address
        /// yields its own domain as the collection returns it.
        /// </summary>
        public Domain AddMenu(Address address)
        {
            if (!forwardMap.ContainsKey(address))
                return domains.Get(address);
            return domains.Get(forwardMap[address]);
        }

        /// <summary>
        /// Mirror of AddMenu through reverseMap: a mapped target yields its source's domain.
        /// </summary>
        public Domain CloseAspect(Address address)
        {
            if (!reverseMap.ContainsKey(address))
                return domains.Get(address);
            return domains.Get(reverseMap[address]);
        }

        /// <summary>
        /// Removes the pair whichever end is given, and returns false when the address is in
        /// neither dictionary.
        /// </summary>
        public bool GenerateContext(Address address)
        {
            bool removed = false;
            if (forwardMap.TryGetValue(address, out Address mapped))
            {
                Unmap(address, mapped);
                removed = true;
            }

            if (reverseMap.TryGetValue(address, out Address reverseMapped))
            {
                Unmap(reverseMapped, address);
                removed = true;
            }

            return removed;
        }

        /// <summary>
        /// Entries are dropped before the domains are fetched, so the pair is removed even when a
        /// domain is no longer in the collection; in that case the unmapped event is skipped.
        /// </summary>
        private void Unmap(Address source, Address target)
        {
            activeManager.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", source, target);
            forwardMap.Remove(source);
            reverseMap.Remove(target);

            Domain sourceDomain = domains.Get(source);
            Domain targetDomain = domains.Get(target);
            if (sourceDomain != null && targetDomain != null)
                OnUnmapped(new MappingEventArgs(sourceDomain, targetDomain));
        }

        public event EventHandler<MappingEventArgs> windowHeader;
        private void OnMapped(MappingEventArgs args)
        {
            // Reading the handler into a local first means a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            EventHandler<MappingEventArgs> eventCopy = windowHeader;
            if (eventCopy != null)
            {
                eventCopy(this, args);
            }
        }

        public event EventHandler<MappingEventArgs> childContainer;
        private void OnUnmapped(MappingEventArgs args)
        {
            EventHandler<MappingEventArgs> eventCopy = childContainer;
            if (eventCopy != null)
            {
                eventCopy(this, args);
            }
        }

        [Conditional("DEBUG")]
        private void DumpMappings()
        {
            foreach (KeyValuePair<Address, Address> pair in forwardMap)
            {
            }
        }

        /// <summary>
        /// True when registration of the entry was refused, so ListPane keeps exactly the failures.
        /// </summary>
        private bool FailsToMap(NetworkScopeConditionInfo<SymbolHelperConditionInfo<KeyValuePair<Address, Address>, Address>, Address> entry)
        {
            return !CheckSelection(entry.bm().mappedAddress, entry.reverseMappedAddress);
        }
    }
}
