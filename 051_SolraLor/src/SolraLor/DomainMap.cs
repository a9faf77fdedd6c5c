/*
 * Keeps a one-to-one pairing of addresses in a forward and a reverse dictionary, checked against a
 * set of registered domains. Map accepts a pair only when both addresses resolve to domains and
 * neither address already appears on either side, then writes both dictionaries and raises Mapped.
 * Unmap removes the pairing an address belongs to, on whichever side it sits, and raises Unmapped
 * when both domains still resolve. Lookups fall back to the address's own domain when it has no
 * pairing. The class takes no locks, so callers must serialize access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;


using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;


namespace SolraLor
{
	/// <summary>
	/// This maps domains to domains which is based on domain addresses.
	/// </summary>
	internal sealed class DomainMap
	{
		/// <summary>
		/// Holds source to target, while reverseMappings holds target to source; Map and
		/// RemoveMapping always change both together so they stay mirrored.
		/// </summary>
		private readonly Dictionary<Address, Address> mappings;
		private readonly Dictionary<Address, Address> reverseMappings;
		private readonly MemoryContextConditionSet domains;

		/// <summary>
		/// Instantiates a new mapper.
		/// </summary>
		public DomainMap(MemoryContextConditionSet domains)
		{
			this.domains       = domains;
			mappings     = new Dictionary<Address, Address>();
			reverseMappings = new Dictionary<Address, Address>();
		}

		/// <summary>
		/// Instantiates a new mapper for internal use only.
		/// </summary>
		public DomainMap(DomainMap other)
		{
			domains       = other.domains;
			// The dictionaries are copied, so later Map or Unmap calls on either map leave the
			// other unchanged; event subscribers are not carried over.
			mappings     = new Dictionary<Address, Address>(other.mappings);
			reverseMappings = new Dictionary<Address, Address>(other.reverseMappings);
		}

		/// <summary>
		/// Instantiates a new decendent mapper for internal use only.
		/// </summary>
		public DomainMap(MemoryContextConditionSet domains, DomainMap parent)
		{
			this.domains       = domains;
			// The copied pairings are not checked against the new domain set.
			this.mappings     = new Dictionary<Address, Address>(parent.mappings);
			reverseMappings = new Dictionary<Address, Address>(parent.reverseMappings);
		}

		internal static readonly SeverityTraceSource Log = Domain.variableCollectionAndwrapperAvailable;

		/// <summary>
		/// Gets the known mappings.
		/// </summary>
		public Dictionary<Address, Address> Mappings
		{
			get
			{
				// Returns a copy, so callers cannot edit the pairings and break the mirror with
				// reverseMappings.
				return new Dictionary<Address, Address>(mappings);
			}
		}

		/// <summary>
		/// Creates a mapping between two domains.
		/// </summary>
		public bool Map(Address source, Address target)
		{
			Log.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", source, target);

			Domain sourceDomain = domains.Get(source);

			if (sourceDomain == null)
			{
				Log.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, source);

				return false;
			}

			Domain targetDomain = this.domains.Get(target);

			if (targetDomain == null)
			{
				Log.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, target);

				return false;
			}

			// Checking both dictionaries makes an address usable in only one pairing: after Map(A,
			// B), Map(B, C) fails because B is already a target.
			if (this.mappings.ContainsKey(source) || this.reverseMappings.ContainsKey(source))
			{
				Log.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", source, target, source);

				return false;
			}

			if (this.mappings.ContainsKey(target) || this.reverseMappings.ContainsKey(target))
			{
				Log.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", sourceDomain, targetDomain, targetDomain);

				return false;
			}

			Log.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", sourceDomain, targetDomain);

			// Both entries are written only after every check has passed, and the event fires
			// afterwards, so handlers see the new pairing.
			this.mappings[source] = target;
			this.reverseMappings[target] = source;

			OnMapped(new MappingEventArgs(sourceDomain, targetDomain));

			return true;
		}

		/// <summary>
		/// Applies a collection of mappings.
		/// </summary>
		public List<Address> ApplyMappings(Dictionary<Address, Address> redirections)
		{
			// ToList forces every pair to be tried in enumeration order, keeping earlier
			// successes; for {A: B, B: C} the second pair fails and the result is [B].
			return (from pair in redirections
					let mappedAddress = pair.Key
					let reverseMappedAddress = pair.Value
					where !Map(mappedAddress, reverseMappedAddress)
					select mappedAddress)
				.ToList();
		}

		/// <summary>
		/// Maps a domain.
		/// </summary>
		public Domain MapDomain(Address address)
		{
			// With no pairing, this returns the address's own domain, which is why Lookup compares
			// the result's address with the one it passed in.
			if (!mappings.ContainsKey(address))
			{
				return domains.Get(address);
			}
			else
			{
				return domains.Get(mappings[address]);
			}
		}

		/// <summary>
		/// Reverse-maps a domain.
		/// </summary>
		public Domain ReverseMapDomain(Address address)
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
		/// Destroys a mapping based on a domain.
		/// </summary>
		public bool Unmap(Address address)
		{
			bool removed = false;

			// Both sides are checked, so passing either the source or the target removes the
			// pairing; false means the address was in neither dictionary.
			if (mappings.TryGetValue(address, out Address target))
			{
				RemoveMapping(address, target);

				removed = true;
			}

			if (this.reverseMappings.TryGetValue(address, out Address source))
			{
				RemoveMapping(source, address);

				removed = true;
			}

			return removed;
		}

		/// <summary>
		/// Deletes the mapping for the specified domains.
		/// </summary>
		private void RemoveMapping(Address source, Address target)
		{
			Log.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", source, target);

			this.mappings.Remove(source);
			this.reverseMappings.Remove(target);

			Domain first = domains.Get(source);
			Domain second = this.domains.Get(target);

			// The pairing is removed even when a domain no longer resolves; only the event is
			// skipped.
			if (first != null && second != null)
			{
				OnUnmapped(new MappingEventArgs(first, second));
			}
		}

		public event EventHandler<MappingEventArgs> Mapped;
		private void OnMapped(MappingEventArgs args)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null invocation.
			EventHandler<MappingEventArgs> handler = this.Mapped;
			handler?.Invoke(this, args);
		}

		public event EventHandler<MappingEventArgs> Unmapped;
		private void OnUnmapped(MappingEventArgs args)
		{
			EventHandler<MappingEventArgs> handler = this.Unmapped;
			handler?.Invoke(this, args);
		}
	}
}
