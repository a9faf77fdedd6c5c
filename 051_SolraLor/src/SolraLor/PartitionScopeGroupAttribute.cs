/*
 * Keeps a one-to-one pairing of addresses in two dictionaries, source to target and target to
 * source. A pair is accepted only when both addresses name registered domains and neither address
 * already takes part in a pair. Adding a pair raises lockList and removing one raises namesHeader,
 * each with the two domains involved. Lookups fall back to an address's own domain when it is not
 * paired. The class does no locking of its own.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;

namespace SolraLor
{
    internal sealed partial class PartitionScopeGroupAttribute
    {
        internal static readonly SeverityTraceSource handlerCount = Domain.managerCache;
        
        /// <summary>
        /// Must stay the exact inverse of reverseMap: each source key here has its target as a key
        /// there, pointing back.
        /// </summary>
        private readonly Dictionary<Address, Address> forwardMap;
        private readonly Dictionary<Address, Address> reverseMap;
        private readonly ServerStackGroupAttribute domains;

        public PartitionScopeGroupAttribute(ServerStackGroupAttribute domains)
        {
            this.domains = domains;
            forwardMap = new Dictionary<Address, Address>();
            reverseMap = new Dictionary<Address, Address>();
        }

        public PartitionScopeGroupAttribute(PartitionScopeGroupAttribute other)
        {
            domains = other.domains;
            forwardMap = new Dictionary<Address, Address>(other.forwardMap);
            reverseMap = new Dictionary<Address, Address>(other.reverseMap);
        }

        /// <summary>
        /// Copies other's maps so that later changes to either instance leave the other unchanged,
        /// but resolves domains through the given domains.
        /// </summary>
        public PartitionScopeGroupAttribute(ServerStackGroupAttribute domains,
            PartitionScopeGroupAttribute other)
        {
            this.domains = domains;
            forwardMap = new Dictionary<Address, Address>(other.forwardMap);
            reverseMap = new Dictionary<Address, Address>(other.reverseMap);
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the forward map without the reverse map.
        /// </summary>
        public Dictionary<Address, Address> RemoveDrive
        {
            get { return new Dictionary<Address, Address>(forwardMap); }
        }

        public bool AllocateXmlFile(Address source, Address target)
        {
            handlerCount.TraceEvent(TraceEventType.Verbose, 0, 
                "Attempting to map \"{0}\" to \"{1}\"", source, target);
            var sourceDomain = domains.Get(source);
            if (sourceDomain == null)
            {
                handlerCount.TraceEvent(TraceEventType.Error, 0, 
                    "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, source);
                return false;
            }
            var targetDomain = domains.Get(target);
            if (targetDomain == null)
            {
                handlerCount.TraceEvent(TraceEventType.Error, 0, 
                    "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, target);
                return false;
            }
            // Checking both maps for both addresses keeps each address in at most one pair,
            // whether as source or as target.
            if (forwardMap.ContainsKey(source) || reverseMap.ContainsKey(source))
            {
                handlerCount.TraceEvent(TraceEventType.Error, 0, 
                    "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", source, target, source);
                return false;
            }
            if (forwardMap.ContainsKey(target) || reverseMap.ContainsKey(target))
            {
                handlerCount.TraceEvent(TraceEventType.Error, 0, 
                    "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", sourceDomain, targetDomain, targetDomain);
                return false;
            }
            handlerCount.TraceEvent(TraceEventType.Verbose, 0, 
                "Accepting map of \"{0}\" to \"{1}\"", sourceDomain, targetDomain);
            // Both maps are written before the event is raised, so handlers already see the new
            // pair.
            forwardMap[source] = target;
            reverseMap[target] = source;
            OnMapped(new MappingEventArgs(sourceDomain, targetDomain));
            return true;
        }

        /// <summary>
        /// Tries each pair and returns the keys whose mapping was refused; accepted pairs stay
        /// applied. For example, if A→B is tried before B→C, A→B succeeds and B→C fails because B
        /// is now mapped, so the result is [B].
        /// </summary>
        public List<Address> ShowActivator(Dictionary<Address, Address> mappings)
        {
            return (from pair in mappings
                    let mappedAddress = pair.Key
                    let reverseMappedAddress = pair.Value
                    where !AllocateXmlFile(mappedAddress, reverseMappedAddress)
                    select mappedAddress).ToList();
        }

        /// <summary>
        /// For an unpaired address this returns the address's own domain, not null.
        /// </summary>
        public Domain ResolvePartition(Address address)
        {
            return !forwardMap.ContainsKey(address)
                ? domains.Get(address)
                : domains.Get(forwardMap[address]);
        }

        public Domain ShowAssembly(Address address)
        {
            return !reverseMap.ContainsKey(address)
                ? domains.Get(address)
                : domains.Get(reverseMap[address]);
        }

        public bool OrderDialog(Address address)
        {
            var removed = false;
            Address mapped;
            // The address is checked in both roles. A pair that maps an address to itself is
            // removed by the first branch, which clears it from both maps.
            if (forwardMap.TryGetValue(address, out mapped))
            {
                Unmap(address, mapped);
                removed = true;
            }

            Address reverseMapped;
            if (reverseMap.TryGetValue(address, out reverseMapped))
            {
                Unmap(reverseMapped, address);
                removed = true;
            }
            return removed;
        }

        private void Unmap(Address source, Address target)
        {
            handlerCount.TraceEvent(TraceEventType.Information, 0, 
                "Unmapping \"{0}\" from \"{1}\"", source, target);
            forwardMap.Remove(source);
            reverseMap.Remove(target);
            var sourceDomain = domains.Get(source);
            var targetDomain = domains.Get(target);
            // The maps are updated even when a domain no longer resolves; only the event is
            // skipped in that case.
            if (sourceDomain != null && targetDomain != null)
            {
                OnUnmapped(new MappingEventArgs(sourceDomain, targetDomain));
            }
        }
    }
}
