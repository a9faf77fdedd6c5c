/*
 * Keeps a one-to-one pairing between registered addresses in a forward dictionary and a reverse
 * dictionary that are always updated together, so an address appears in at most one pair, on
 * either side. Map checks that both addresses resolve through the domain container and are unused
 * in both dictionaries, writes both entries, then raises Mapped with the two domains. Unmap
 * removes a pair starting from either of its addresses and raises Unmapped while both domains
 * still resolve. Lookups fall back to the address's own domain when it has no pair.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.Severity;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

using AddressMappings = System.Collections.Generic.Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>;

namespace SolraLor
{

    /// <summary>
    /// This class maintains a list of network address mappings.
    /// </summary>
    internal sealed class AddressMappingTable
    {
        #region Private Fields
        /// <summary>
        /// Forward pairs, keyed by original address with the redirected address as value.
        /// </summary>
        private readonly AddressMappings mappings;
        /// <summary>
        /// Mirror of mappings, keyed by redirected address with the original as value; every entry
        /// here must match one in mappings.
        /// </summary>
        private readonly AddressMappings reverseMappings;
        private readonly IContainsDomains domains;
		/// <summary>
		/// Trace source shared by all instances.
		/// </summary>
		internal static readonly SeverityTraceSource traceSource = Domain.TraceSource;
		#endregion

		#region Constructors

		public AddressMappingTable(IContainsDomains domains)
        {
            this.domains = domains;
            mappings = new AddressMappings();
            reverseMappings = new AddressMappings();
        }

        /// <summary>
        /// Copies both dictionaries so the new table can change without affecting the other, and
        /// keeps the same domain container.
        /// </summary>
        public AddressMappingTable(AddressMappingTable other)
        {
            this.domains = other.domains;
            this.mappings = new AddressMappings(other.mappings);
            this.reverseMappings = new AddressMappings(other.reverseMappings);
        }

        /// <summary>
        /// Copies the pairs of another table but resolves them through a different domain
        /// container, without checking them again against it.
        /// </summary>
        public AddressMappingTable(IContainsDomains domains, AddressMappingTable other)
        {
            this.domains = domains;
            this.mappings = new AddressMappings(other.mappings);
            this.reverseMappings = new AddressMappings(other.reverseMappings);
        }

		#endregion

		#region Internal Properties

		/// <summary>
		/// Obtains a dictionary with all the address pairs that have been registered. Each key represents an original address and its corresponding value is the redirected address.
		/// </summary>
		public AddressMappings Mappings
        {
            get
            {
                // Returns a copy so callers cannot change the table outside Map and Unmap.
                return new AddressMappings(mappings);
            }
        }

		#endregion

		#region Methods

		#region Redirection Mapping Methods

		public bool Map(Address address, Address target)
        {
			traceSource.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", address, target);

            var domain = domains.Get(address);
			if (domain == null)
			{
                traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", address, target, address);
				return false;
			}

			var otherDomain = domains.Get(target);
			if (otherDomain == null)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", address, target, target);
				return false;
			}

            // Both dictionaries are checked so an address cannot be an original and a target at
            // once; with A→B registered, mapping B→C fails because B is a key in reverseMappings.
            if (this.mappings.ContainsKey(address) || reverseMappings.ContainsKey(address))
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", address, target, address);
                return false;
            }

			if (this.mappings.ContainsKey(target) || reverseMappings.ContainsKey(target))
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", domain, otherDomain, otherDomain);
				return false;
			}

			traceSource.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", domain, otherDomain);

			// Both directions are written together to keep the two dictionaries in step.
			this.mappings[address] = target;
            reverseMappings[target] = address;

            // Raised only after both dictionaries are updated, so handlers see the new pair
            // through lookups.
            OnMapped(new MappingEventArgs(domain, otherDomain));

            return true;
        }

        /// <summary>
        /// Tries each pair in dictionary order and returns the originals whose Map failed; earlier
        /// successes in the same call can block later pairs, e.g. {A→B, B→C} maps A→B and returns
        /// [B]. ToList forces the query to run, and Map is not called without it.
        /// </summary>
        public List<Address> MapAll(AddressMappings pairs)
        {
            return (from pair in pairs
                    let mappedAddress = pair.Key
                    let reverseMappedAddress = pair.Value
                    where !Map(mappedAddress, reverseMappedAddress)
                    select mappedAddress)
                .ToList();
        }

        /// <summary>
        /// Returns the domain of the redirected address when the address is a forward key,
        /// otherwise the domain of the address itself.
        /// </summary>
        public Domain GetMappedDomain(Address address)
        {
            if (!mappings.ContainsKey(address))
            {
                return domains.Get(address);
            }
            else
            {
                return domains.Get(mappings[address]);
            }
        }

        public Domain GetReverseMappedDomain(Address address)
        {
            if (!reverseMappings.ContainsKey(address))
            {
                return domains.Get(address);
            }
            else
            {
                return domains.Get(reverseMappings[address]);
			}
        }

        /// <summary>
        /// The address may be an original or a target, so both dictionaries are tried; Map keeps it
        /// from being in both.
        /// </summary>
        public bool Unmap(Address address)
        {
            var result = false;
            Address pivot;
            if (mappings.TryGetValue(address, out pivot))
            {
                RemoveMapping(address, pivot);
                result = true;
            }
            if (reverseMappings.TryGetValue(address, out pivot))
            {
                // Here pivot is the original, so the arguments are swapped to give RemoveMapping
                // (original, target).
                RemoveMapping(pivot, address);
                result = true;
            }
            return result;
        }
		/// <summary>
		/// Returns a new dictionary with the same pairs, like Mappings.
		/// </summary>
		internal AddressMappings GetPairs()
        {
            return mappings.ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        private void RemoveMapping(Address address, Address target)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", address, target);

            this.mappings.Remove(address);
            reverseMappings.Remove(target);

            var domain = domains.Get(address);
            var otherDomain = domains.Get(target);
            // The pair is removed either way, but Unmapped is raised only when both addresses
            // still resolve to domains.
            if (domain != null && otherDomain != null)
            {
                OnUnmapped(new MappingEventArgs(domain, otherDomain));
            }
        }
        # endregion

		#region Redirection Events

		/// <summary>
		/// This event is raised after a mapping between an address <em>A</em> and an address <em>B</em> is registered.
		/// </summary>
		public event EventHandler<MappingEventArgs> Mapped;
        private void OnMapped(MappingEventArgs e)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot cause a null call.
            var dispatch = Mapped;
            dispatch?.Invoke(this, e);
        }

        /// <summary>
        /// This event is raised after a mapping between an address <em>A</em> and an address <em>B</em> is unregistered.
        /// </summary>
        public event EventHandler<MappingEventArgs> Unmapped;
		private void OnUnmapped(MappingEventArgs e)
		{
			var dispatch = Unmapped;
			dispatch?.Invoke(this, e);
		}

		#endregion
		#endregion

		#region Helpers
        /// <summary>
        /// Calls to this method are compiled only in DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        private void CheckConsistency()
        {
            foreach (var pair in mappings)
            {
                Debug.Assert(pair.Key.Equals(reverseMappings[pair.Value]), string.Format("{0} != {1}", pair.Key, reverseMappings[pair.Value]));
            }
        }

		#endregion
	}
}
