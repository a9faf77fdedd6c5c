/*
 * Maintains a one-to-one pairing of addresses, kept in two dictionaries that always change
 * together: forwardMap goes from original to redirect and reverseMap from redirect to original.
 * Map accepts a pair only if both addresses resolve to a registered Domain and neither address
 * already appears on either side of an existing pair. As a result, no address sits in two pairs
 * and redirections never chain. Lookups fall back to the address itself when it is unmapped.
 * Mapped and Unmapped events let a holder react to pair changes. The class takes no lock of its
 * own.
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
    internal sealed class DomainMap
    {
        /// <summary>
        /// Traces go through the same source that Domain uses.
        /// </summary>
        internal static readonly SeverityTraceSource Tracing = Domain.TraceSource;
        private readonly Dictionary<Address, Address> forwardMap;
        private readonly Dictionary<Address, Address> reverseMap;
        private readonly IContainsDomains domains;


        public DomainMap(IContainsDomains domains)
        {
            this.domains = domains;
            this.forwardMap = new Dictionary<Address, Address>();
            this.reverseMap = new Dictionary<Address, Address>();
        }

        /// <summary>
        /// The pairs are copied into new dictionaries, so later changes to either map do not affect
        /// the other. The domains source is shared, and event subscribers are not carried over.
        /// </summary>
        public DomainMap(DomainMap other)
        {
            this.domains      = other.domains;
            this.forwardMap = new Dictionary<Address, Address>(other.forwardMap);
            this.reverseMap = new Dictionary<Address, Address>(other.reverseMap);
        }

        /// <summary>
        /// The copied pairs are not rechecked against the new domains source.
        /// </summary>
        public DomainMap(IContainsDomains domains, DomainMap other)
        {
            this.domains         = domains;
            this.forwardMap    = new Dictionary<Address, Address>(other.forwardMap);
            this.reverseMap = new Dictionary<Address, Address>(other.reverseMap);
        }



        /// <summary>
        /// Each read returns a fresh copy, so callers cannot change the map through it.
        /// </summary>
        public Dictionary<Address, Address> Mappings => new Dictionary<Address, Address>(forwardMap);



        public bool Map(Address original, Address redirect)
        {
            Tracing.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", original, redirect);

            Domain firstDomain = domains.Get(original);
            if (firstDomain == null)
            {
                Tracing.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", original, redirect, original);
                return false;
            }

            Domain secondDomain = domains.Get(redirect);
            if (secondDomain == null)
            {
                Tracing.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", original, redirect, redirect);
                return false;
            }

            // Both maps are checked so that, with A→B in place, Map(B, C) fails because B is in
            // reverseMap and Map(C, A) fails because A is in forwardMap.
            if (this.forwardMap.ContainsKey(original) || this.reverseMap.ContainsKey(original))
            {
                Tracing.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", original, redirect, original);
                return false;
            }

            if (this.forwardMap.ContainsKey(redirect) || this.reverseMap.ContainsKey(redirect))
            {
                Tracing.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", firstDomain, secondDomain, secondDomain);
                return false;
            }

            Tracing.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", firstDomain, secondDomain);
            // Both dictionaries are updated before the event fires, so handlers already see the
            // new pair.
            this.forwardMap[original] = redirect;
            this.reverseMap[redirect]    = original;
            OnMapped(new MappingEventArgs(firstDomain, secondDomain));
            return true;
        }

        /// <summary>
        /// Returns the keys whose pairs failed. Pairs that succeed stay mapped with no rollback,
        /// and a later pair can fail because an earlier one in the dictionary's enumeration order
        /// claimed one of its addresses. ToList runs the query exactly once; a deferred query would
        /// call Map again on every enumeration.
        /// </summary>
        public List<Address> MapAll(Dictionary<Address, Address> mappings)
        {
            return (from pair in mappings
                    let mappedAddress = pair.Key
                    let reverseMappedAddress = pair.Value
                    where !Map(mappedAddress, reverseMappedAddress)
                    select mappedAddress).ToList();
        }

        public Domain GetRedirectedDomain(Address address)
        {
            // With A→B, the lookup for A gives B's domain, and the lookup for B gives B itself.
            // The result is null when domains.Get finds nothing.
            return forwardMap.TryGetValue(address, out Address redirect) ? domains.Get(redirect) : domains.Get(address);
        }

        public Domain GetOriginalDomain(Address address)
        {
            return reverseMap.TryGetValue(address, out Address original) ? domains.Get(original) : domains.Get(address);
        }

        /// <summary>
        /// Either end of a pair can be passed. Because an address is in at most one pair, at most
        /// one of the two branches matches.
        /// </summary>
        public bool Unmap(Address address)
        {
            bool unmapped = false;

            if (forwardMap.TryGetValue(address, out Address redirect))
            {
                RemoveMapping(address, redirect);
                unmapped = true;
            }

            if (reverseMap.TryGetValue(address, out Address original))
            {
                RemoveMapping(original, address);
                unmapped = true;
            }

            return unmapped;
        }

        /// <summary>
        /// Returns the same contents as Mappings, as a separate copy.
        /// </summary>
        internal Dictionary<Address, Address> GetMappings()
        {
            return forwardMap.ToDictionary(pair => pair.Key, pair => pair.Value);
        }



        private void RemoveMapping(Address original, Address redirect)
        {
            Tracing.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", original, redirect);
            this.forwardMap.Remove(original);
            reverseMap.Remove(redirect);

            Domain firstDomain  = domains.Get(original);
            Domain secondDomain = domains.Get(redirect);

            // The pair is removed even if a domain no longer resolves, but Unmapped is raised only
            // when both domains resolve.
            if (firstDomain != null && secondDomain != null)
            {
                OnUnmapped(new MappingEventArgs(firstDomain, secondDomain));
            }
        }

        #region Mapping

        public event EventHandler<MappingEventArgs> Mapped;

        private void OnMapped(MappingEventArgs args)
        {
            Mapped?.Invoke(this, args);
        }

        public event EventHandler<MappingEventArgs> Unmapped;

        private void OnUnmapped(MappingEventArgs args)
        {
            Unmapped?.Invoke(this, args);
        }
        #endregion
    }
}
