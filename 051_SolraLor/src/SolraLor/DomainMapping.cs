/*
 * Holds a one-to-one pairing of domain addresses as a forward dictionary (source to target) and a
 * reverse dictionary (target to source), which are kept in step. Map accepts a pair only when both
 * addresses resolve to domains through IContainsDomains and neither appears on either side
 * already, so each address belongs to at most one pair; it then raises Mapped. Unmap removes the
 * pair an address belongs to and raises Unmapped. Lookups fall back to the address's own domain
 * when no pair exists. The class takes no locks itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor;
using PRIRORA.Severity;

namespace SolraLor
{
	internal sealed class DomainMapping
	{
		internal static readonly SeverityTraceSource Log = Domain.reasonHandleAndgeneratorID;

		private readonly Dictionary<Address, Address> forward;
		private readonly Dictionary<Address, Address> reverse;
		private readonly IContainsDomains domains;

		public DomainMapping(IContainsDomains domains) {
            this.domains = domains;
            forward = new Dictionary<Address, Address>();
		    reverse = new Dictionary<Address, Address>();
		}

		public DomainMapping(DomainMapping other) {
            domains = other.domains;
			forward = new Dictionary<Address, Address>(other.forward);
		    reverse = new Dictionary<Address, Address>(other.reverse);
		}

        /// <summary>
        /// Copies the pair dictionaries but not the event subscribers, and raises nothing for the
        /// copied pairs; this form resolves them against a different domain set than other.
        /// </summary>
        public DomainMapping(IContainsDomains domains, DomainMapping other)
        {
            this.domains = domains;
            forward = new Dictionary<Address, Address>(other.forward);
            reverse = new Dictionary<Address, Address>(other.reverse);
        }

        /// <summary>
        /// Builds a new dictionary on each call, so callers cannot change the forward map through
        /// it.
        /// </summary>
        public Dictionary<Address, Address> Mappings => new Dictionary<Address, Address>(forward);

		public bool Map(Address source, Address target) {
			Log.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", source, target);

			Domain first = domains.Get(source);
			if (first == null) {
				Log.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered",
					source, target, source);

				return false;
			}

			Domain second = domains.Get(target);
			if (second == null) {
				Log.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered",
					source, target, target);

				return false;
			}

			// Checking both dictionaries rejects an address already used as either a source or a
			// target, which keeps forward and reverse one-to-one.
			if (forward.ContainsKey(source) || reverse.ContainsKey(source)) {
				Log.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped",
					source, target, source);

				return false;
			}

			if (forward.ContainsKey(target) || reverse.ContainsKey(target)) {
				Log.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped",
					first, second, second);

				return false;
			}

			Log.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", first, second);

			// Both entries are written together; Unmap finds a pair from either end only because
			// each forward entry has its reverse twin.
			forward[source] = target;
			reverse[target] = source;

			OnMapped(new MappingEventArgs(first, second));

			return true;
		}

        /// <summary>
        /// Returns the sources whose pairs were rejected, in the dictionary's enumeration order.
        /// Map runs as ToList enumerates, so pairs accepted before a rejection stay mapped. A pair
        /// that clashes with one accepted earlier in the same batch is rejected.
        /// </summary>
        public List<Address> MapAll(Dictionary<Address, Address> mappings)
        {
            return mappings.Select(pair => new { pair.Key, pair.Value, pair })
                .Where(p => !Map(p.Key, p.Value))
                .Select(p => p.pair.Key)
                .ToList();
        }

        /// <summary>
        /// With no forward entry, returns the address's own domain rather than null; for pair A to
        /// B, GetMapped(A) gives B and GetMapped(B) also gives B.
        /// </summary>
        public Domain GetMapped(Address address)
        {
            return !forward.ContainsKey(address)
                ? domains.Get(address)
                : domains.Get(forward[address]);
        }

        public Domain GetReverseMapped(Address address)
        {
            return !reverse.ContainsKey(address)
                ? domains.Get(address)
                : domains.Get(reverse[address]);
        }

		/// <summary>
		/// Accepts either end of a pair: a source is found in forward, a target in reverse.
		/// </summary>
		public bool Unmap(Address address) {
			bool result = false;

			if (forward.TryGetValue(address, out var target)) {
				RemoveMapping(address, target);

				result = true;
			}

			if (reverse.TryGetValue(address, out var source)) {
				RemoveMapping(source, address);

				result = true;
			}

			return result;
        }

        internal Dictionary<Address, Address> CopyMappings()
        {
            return forward.ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        /// <summary>
        /// The entries are removed even when either address no longer resolves to a domain; only
        /// the Unmapped event is skipped then.
        /// </summary>
        private void RemoveMapping(Address source, Address target) {
            Log.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", source, target);
			forward.Remove(source);
			reverse.Remove(target);
			var first = domains.Get(source);
			var second = domains.Get(target);
			if (first != null && second != null) {
				OnUnmapped(new MappingEventArgs(first, second));
			}
		}

		public event EventHandler<MappingEventArgs> Mapped;
		private void OnMapped(MappingEventArgs e) {
			var mapped = Mapped;
			mapped?.Invoke(this, e);
		}
		
		public event EventHandler<MappingEventArgs> Unmapped;
		private void OnUnmapped(MappingEventArgs e) {
			var unmapped = Unmapped;
			unmapped?.Invoke(this, e);
		}
    }
}
