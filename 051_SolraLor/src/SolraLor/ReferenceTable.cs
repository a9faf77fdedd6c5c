/*
 * Keeps a one-to-one redirection table between registered addresses. Each pair is held in a
 * forward map (source to target) and a reverse map (target to source), and the two maps are always
 * changed together. Mapping checks both ends against the component helper and refuses any address
 * already used on either side, so an address belongs to at most one pair. Lookups translate an
 * address through one of the maps and fall back to the address itself. Mapping and unmapping raise
 * events that carry both resolved domains.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;

namespace SolraLor
{
    sealed class ReferenceTable
    {
        static readonly SeverityTraceSource _Output = Domain.keywordsInitialized;

        /// <summary>
        /// Maps source to target and is the exact inverse of reverseMap.
        /// </summary>
        private readonly Dictionary<Address, Address> forwardMap;

        private readonly Dictionary<Address, Address> reverseMap;

        private readonly ComponentHelper components;

        public ReferenceTable(ComponentHelper components)
        {
            this.components = components;
            forwardMap = new Dictionary<Address, Address>();
            reverseMap = new Dictionary<Address, Address>();
        }


        /// <summary>
        /// Copies both maps into new dictionaries, so later changes to either table do not reach
        /// the other. Event subscribers are not carried over.
        /// </summary>
        public ReferenceTable(ReferenceTable other)
        {
            components = other.components;
            forwardMap = new Dictionary<Address, Address>(other.forwardMap);
            reverseMap = new Dictionary<Address, Address>(other.reverseMap);
        }

        /// <summary>
        /// Makes the same copy, but the new table resolves domains through the given component
        /// helper rather than the other table's.
        /// </summary>
        public ReferenceTable(ComponentHelper components, ReferenceTable other)
        {
            this.components = components;
            forwardMap = new Dictionary<Address, Address>(other.forwardMap);
            reverseMap = new Dictionary<Address, Address>(other.reverseMap);
        }

        /// <summary>
        /// Returns a fresh copy of the forward map, so callers cannot change the table through it.
        /// </summary>
        public Dictionary<Address, Address> ResolveGroup => new Dictionary<Address, Address>(forwardMap);

        public bool ResolveRegistry(Address source, Address target)
        {
            _Output.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", source,
                target);

            Domain sourceDomain = components.Get(source);
            if (sourceDomain == null)
            {
                _Output.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, source);
                return false;
            }

            var targetDomain = components.Get(target);
            if (targetDomain == null)
            {
                _Output.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, target);
                return false;
            }

            // Checking both maps for each end keeps addresses exclusive. After A→B is mapped, B→C
            // fails here on B because B is a key of reverseMap, and C→A fails in the next check
            // because A is a key of forwardMap.
            if (forwardMap.ContainsKey(source) || reverseMap.ContainsKey(source))
            {
                _Output.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", source, target, source);
                return false;
            }

            if (forwardMap.ContainsKey(target) || reverseMap.ContainsKey(target))
            {
                _Output.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", sourceDomain, targetDomain, targetDomain);
                return false;
            }

            _Output.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", sourceDomain, targetDomain);
            forwardMap[source] = target;
            reverseMap[target] = source;

            OnMapped(new MappingEventArgs(sourceDomain, targetDomain));

            return true;
        }

        /// <summary>
        /// Runs each pair through FailsToMap, which maps the pair as a side effect, and collects
        /// the deployment's mappedAddress for each pair that was rejected. The attempts only happen
        /// when ToList enumerates the query. Pairs accepted before a rejection stay mapped.
        /// </summary>
        public List<Address> UnregisterPane(Dictionary<Address, Address> mappings) =>
            mappings.Select(aPair => new DeploymentResolver<KeyValuePair<Address, Address>, Address>(aPair, aPair.Key))
                .Select(aResolver => new Deployment<DeploymentResolver<KeyValuePair<Address, Address>, Address>, Address>(aResolver, aResolver.pair.Value))
                .Where(FailsToMap).Select(aDeployment => aDeployment.bv().mappedAddress).ToList();

        /// <summary>
        /// Forward lookup: with A→B mapped, both A and B resolve to B's domain. An address that is
        /// not a source resolves to its own domain.
        /// </summary>
        public Domain CloneProject(Address address) => !forwardMap.ContainsKey(address) ? components.Get(address) : components.Get(forwardMap[address]);

        /// <summary>
        /// Reverse lookup: with A→B mapped, B resolves to A's domain. An address that is not a
        /// target resolves to its own domain.
        /// </summary>
        public Domain BatchBuildAspect(Address address) => !reverseMap.ContainsKey(address) ? components.Get(address) : components.Get(reverseMap[address]);

        /// <summary>
        /// Removes the pair the address belongs to, whether it is that pair's source or its target,
        /// and reports whether anything was removed.
        /// </summary>
        public bool CopyLine(Address address)
        {
            var hadData = false;
            if (forwardMap.TryGetValue(address, out var value))
            {
                Unmap(address, value);
                hadData = true;
            }

            if (reverseMap.TryGetValue(address, out var value2))
            {
                Unmap(value2, address);
                hadData = true;
            }

            return hadData;
        }

        /// <summary>
        /// Gives another independent copy of the forward map, the same content ResolveGroup
        /// returns.
        /// </summary>
        internal Dictionary<Address, Address> SaveMemory() => forwardMap.ToDictionary(currentKeyValuePair => currentKeyValuePair.Key, currentKeyValuePair => currentKeyValuePair.Value);

        void Unmap(Address source, Address target)
        {
            _Output.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", source, target);
            forwardMap.Remove(source);
            reverseMap.Remove(target);

            var sourceDomain = components.Get(source);
            var targetDomain = components.Get(target);
            // The pair has already been removed from both maps even if a domain is no longer
            // registered; in that case only the event is skipped.
            if (sourceDomain != null && targetDomain != null)
            {
                OnUnmapped(new MappingEventArgs(sourceDomain, targetDomain));
            }
        }

        /// <summary>
        /// Raised after a new pair is accepted, with the source domain first and the target domain
        /// second.
        /// </summary>
        public event EventHandler<MappingEventArgs> filterHeader;

        void OnMapped(MappingEventArgs args) => filterHeader?.Invoke(this, args);

        public event EventHandler<MappingEventArgs> previousUri;

        void OnUnmapped(MappingEventArgs args) => previousUri?.Invoke(this, args);

        bool FailsToMap(Deployment<DeploymentResolver<KeyValuePair<Address, Address>, Address>, Address> deployment) => !ResolveRegistry(deployment.bv().mappedAddress, deployment.reverseMappedAddress);
    }
}
