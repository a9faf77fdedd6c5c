/*
 * Keeps a one-to-one redirection between registered addresses as two dictionaries: forwardMap from
 * source to target and reverseMap from target back to source, always updated together.
 * InsertPlugin and Unmap change them and each then raises an event, valuesID on insertion and
 * managerID on removal, so subscribers see the new state. UpdateOutline applies a batch through
 * InsertPlugin, and SaveProcess removes whichever mapping an address takes part in.
 * ProcessTemplate and ReduceDomain resolve an address forward or backward. Nothing here locks.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System;

namespace SolraLor
{
	/// <summary>
	/// This class holds the domain mapping state. I.e. what domain is currently mapped to what domain (if any). It contains no logic to determine when mappings change.
	/// This does not directly support multi-threaded operation as all changes are delivered via events, thus the caller must provide synchronization.
	/// </summary>
    internal sealed class DialogSet
    {
        private readonly Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> forwardMap;
        private readonly Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> reverseMap;

        /// <summary>
        /// Registry used to turn addresses into Domain objects; a mapping is only accepted when
        /// both ends resolve here.
        /// </summary>
        private readonly BookmarkList domains;

		public DialogSet(BookmarkList domainList)
        {
            domains = domainList;
			forwardMap = new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>();
			reverseMap = new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>();

        }

        /// <summary>
        /// Shares the source's domain list but takes its own copies of both maps, so later inserts
        /// or removals in either set do not affect the other.
        /// </summary>
        public DialogSet(DialogSet source)
        {
            domains = source.domains;
            forwardMap = new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>(source.forwardMap);
            reverseMap = new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>(source.reverseMap);
        }

        public DialogSet(BookmarkList domainList, DialogSet source)
        {
            domains = domainList;
            forwardMap = new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>(source.forwardMap);
            reverseMap = new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>(source.reverseMap);
        }


        internal static readonly PRIRORA.Severity.SeverityTraceSource rootVersion = Domain.childWrapper;

        /// <summary>
        /// Returns a copy, so callers can enumerate or alter it without touching the live map.
        /// </summary>
        public Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> ViewPage => new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>(forwardMap);

        public bool InsertPlugin(PRIRORA.SolraLor.Address source, PRIRORA.SolraLor.Address target)
        {
            rootVersion.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", source, target);

            var sourceDomain = domains.Get(source);
            if (sourceDomain == null)
            {
                rootVersion.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, source);
                return false;
            }

            var targetDomain = domains.Get(target);
			if (targetDomain == null)
			{
				rootVersion.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, target);
				return false;
			}

			// An address may belong to at most one mapping, as source or target: with A→B present,
			// B→C fails because B is in reverseMap, and C→A fails because A is in forwardMap.
			if (forwardMap.ContainsKey(source) || reverseMap.ContainsKey(source))
            {
                rootVersion.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", source, target, source);
                return false;
            }

            if (forwardMap.ContainsKey(target) || reverseMap.ContainsKey(target))
            {
                rootVersion.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", sourceDomain, targetDomain, targetDomain);
                return false;
            }

            rootVersion.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", sourceDomain, targetDomain);

            forwardMap[source] = target;
            reverseMap[target] = source;

            // Raised only after both maps hold the new pair.
            OnMapped(new MappingEventArgs(sourceDomain, targetDomain));
            return true;
        }

        #region Internal support methods

        public List<PRIRORA.SolraLor.Address> UpdateOutline(Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> mappings)
        {
            // Each pair is wrapped and handed to InsertPlugin through MappingFailed, and addresses
            // from the pairs it rejects are collected. ToList drives the inserts in dictionary
            // enumeration order, and accepted pairs are not rolled back, so for {A→B, B→C} on an
            // empty set A→B is kept and B→C is rejected because B is already a target.
            return mappings.Select(pair => new DomainToken<KeyValuePair<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>,PRIRORA.SolraLor.Address>(pair, pair.Key)).Select(token => new PluginProvider<DomainToken<KeyValuePair<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>, PRIRORA.SolraLor.Address>, PRIRORA.SolraLor.Address>(token, token.pair.Value)).Where(arg=> MappingFailed (arg) ).Select(arg=>arg.bv().mappedAddress) .ToList();
        }

        /// <summary>
        /// An address with no forward entry resolves to its own domain, otherwise to the domain it
        /// is redirected to.
        /// </summary>
        public Domain ProcessTemplate(PRIRORA.SolraLor.Address address) => !forwardMap.ContainsKey(address) ? domains.Get(address) : domains.Get(forwardMap[address]);

        public Domain ReduceDomain(PRIRORA.SolraLor.Address address) => !reverseMap.ContainsKey(address) ? domains.Get(address) : domains.Get(reverseMap[address]);

        /// <summary>
        /// Removes the mapping whether the address is its source or its target, and returns true if
        /// any was removed; the reverse check runs after the forward removal, so it sees the
        /// updated maps.
        /// </summary>
        public bool SaveProcess(PRIRORA.SolraLor.Address address)
		{
			bool rc = false;

		    if (forwardMap.TryGetValue(address, out var found))
		    {
		        Unmap(address, found);
		        rc = true;

		    }

		    if (reverseMap.TryGetValue(address, out found))
		    {
		        Unmap(found, address);
		        rc = true;

		    }

            return rc;
        }

        internal Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> ExitEmulator() => forwardMap.ToDictionary(pair => pair.Key, pair => pair.Value);

		private void Unmap(PRIRORA.SolraLor.Address source, PRIRORA.SolraLor.Address target)
		{
			rootVersion.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", source, target);

			forwardMap.Remove(source);
			 reverseMap.Remove(target);

			// Both maps are cleared before the domains are fetched, so even when one end no longer
			// resolves the mapping is dropped, only without the managerID event.
			var sourceDomain = domains.Get(source);
			var targetDomain = domains.Get(target);

            if (sourceDomain != null && targetDomain != null)
            {
                OnUnmapped(new MappingEventArgs(sourceDomain, targetDomain));
            }
		}

		#endregion

		#region Forwarder methods

        private bool MappingFailed(PluginProvider<DomainToken<KeyValuePair<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>, PRIRORA.SolraLor.Address>, PRIRORA.SolraLor.Address> provider)
        {
            // Returns true when the insert was rejected, which is what keeps an entry in
            // UpdateOutline's result.
            return !InsertPlugin(provider.bv().mappedAddress, provider.reverseMappedAddress);
        }
		#endregion

		#region Events
		/// <summary>
        /// This event is triggered whenever a new mapping from one domain to another is added
		/// </summary>
		public event System.EventHandler<MappingEventArgs> valuesID;

        private void OnMapped(MappingEventArgs args)
        {
            valuesID?.Invoke(this, args);
        }



		/// <summary>
        /// This event is triggered whenever a domain that was previously mapped is removed (and no longer mapped)
		/// </summary>
		public event System.EventHandler<MappingEventArgs> managerID;

        private void OnUnmapped(MappingEventArgs args)
        {
            managerID?.Invoke(this, args);
        }
        #endregion
    }
}
