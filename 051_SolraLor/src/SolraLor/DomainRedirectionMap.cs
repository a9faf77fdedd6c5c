namespace SolraLor {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Diagnostics;
    using PRIRORA.SolraLor;
    using PRIRORA.Severity;
    using Domains = PRIRORA.SolraLor.Domains;

    /// <summary>
    /// This class stores the current mapping between the original domain, <see cref="DomainRedirectionMap.GetOriginal"/>, and the 
    /// redirected domain, <see cref="DomainRedirectionMap.GetRedirected"/>.
    /// </summary>
    internal sealed class DomainRedirectionMap {
        /// <summary>
        /// Each key here is a value in redirectedToOriginal and the other way round; Map and
        /// RemoveMapping are the only writers and always update both together so the two
        /// dictionaries stay mirror images.
        /// </summary>
        private readonly Dictionary<Address, Address> originalToRedirected; // maps from original to redirected
        private readonly Dictionary<Address, Address> redirectedToOriginal; // maps from redirected to original
        /// <summary>
        /// Domains are looked up here on every call rather than held by reference, so a lookup can
        /// return null once a domain is no longer registered.
        /// </summary>
        private readonly Domains.IContainsDomains domains;

        internal static readonly SeverityTraceSource trace = Domains.Domain.uriTokenAndsyncObjectLength;

        public DomainRedirectionMap(Domains.IContainsDomains domains) {
            this.domains = domains;
            this.originalToRedirected = new Dictionary<Address, Address>();
            this.redirectedToOriginal = new Dictionary<Address, Address>();
        }

        /// <summary>
        /// Copies the entries into new dictionaries, so mapping or unmapping on either instance
        /// does not change the other; the domain container itself is shared.
        /// </summary>
        public DomainRedirectionMap(DomainRedirectionMap other) {
            this.domains = other.domains;
            this.originalToRedirected = new Dictionary<Address, Address>(other.originalToRedirected);
            this.redirectedToOriginal = new Dictionary<Address, Address>(other.redirectedToOriginal);
        }

        /// <summary>
        /// Same as the copy constructor but resolves addresses against a different container, so
        /// copied entries whose domains are absent there make GetRedirected and GetOriginal return
        /// null.
        /// </summary>
        public DomainRedirectionMap(Domains.IContainsDomains domains, DomainRedirectionMap copyFrom) {
            this.domains = domains;
            this.originalToRedirected = new Dictionary<Address, Address>(copyFrom.originalToRedirected);
            this.redirectedToOriginal = new Dictionary<Address, Address>(copyFrom.redirectedToOriginal);
        }

        /// <summary>
        /// Gets a copy of this redirector's original to redirected <see cref="Domains.Domain"/>s map. 
        /// </summary>
        public Dictionary<Address, Address> Mappings {
            // A new dictionary on every read, so callers can change the result without touching
            // the map.
            get { return new Dictionary<Address, Address>(this.originalToRedirected); }
        }

        /// <summary>
        /// Opens a redirection from the <paramref name="original"/> to <paramref name="redirected"/>.
        /// </summary>
        /// <param name="original">The original <see cref="Domains.Domain"/>'s <see cref="Address"/>.
        /// This <see cref="Domains.Domain"/> MUST have already been registered with <see cref="Domains.IContainsDomains"/>, otherwise the mapping will fail.</param>
        /// <param name="redirected">The redirected <see cref="Domains.Domain"/>'s <see cref="Address"/>.
        /// This <see cref="Domains.Domain"/> MUST have already been registered with <see cref="Domains.IContainsDomains"/>, otherwise the mapping will fail.</param>
        /// <returns><c>true</c> if the mapping succeed. This mapping will fail of either domain is unknown, or if there is already a mapping for either domain.</returns>
        public bool Map(Address original, Address redirected) {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", original, redirected);

            Domains.Domain originalDomain = this.domains.Get(original);
            if (originalDomain == null) {
                trace.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", original, redirected, original);
                return false;
            }

            Domains.Domain redirectedDomain = this.domains.Get(redirected);
            if (redirectedDomain == null) {
                trace.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", original, redirected, redirected);
                return false;
            }

            // An address may take part in at most one mapping, on either side, which keeps both
            // lookups one-to-one and rules out chains such as A to B to C. Mapping an address to
            // itself is not rejected.
            if (this.originalToRedirected.ContainsKey(original) || this.redirectedToOriginal.ContainsKey(original)) {
                trace.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", original, redirected, original);
                return false;
            }

            if (this.originalToRedirected.ContainsKey(redirected) || this.redirectedToOriginal.ContainsKey(redirected)) {
                // This message passes the domain objects rather than the addresses, so its text
                // depends on how Domain formats itself.
                trace.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", originalDomain, redirectedDomain, redirectedDomain);
                return false;
            }

            trace.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", originalDomain, redirectedDomain);

            // Both entries are written only after every check has passed, so a rejected call
            // leaves the map unchanged and raises no event.
            this.originalToRedirected[original] = redirected;
            this.redirectedToOriginal[redirected] = original;

            // Handlers run synchronously inside Map, after the entries exist; an exception from a
            // handler escapes Map with the mapping already kept.
            this.OnMapped(new Domains.MappingEventArgs(originalDomain, redirectedDomain));
            return true;
        }

        /// <summary>
        /// Opens multiple redirects.
        /// </summary>
        /// <param name="redirects">A dictionary mapping the key of a redirect to the value of a redirect.</param>
        /// <returns>A <see cref="List{Address}"/> of all redirects that could not be opened.</returns>
        public List<Address> MapAll(Dictionary<Address, Address> redirects) {
            // Map runs while ToList enumerates the query, so each pair is tried in turn and
            // earlier successes stay mapped when later pairs fail. Example: {A to B, B to C} maps
            // A to B, then rejects B to C because B is already mapped, returning [B].
            return (from pair in redirects
                    let mappedAddress = pair.Key
                    let reverseMappedAddress = pair.Value
                    where !this.Map(mappedAddress, reverseMappedAddress)
                    select mappedAddress)
                .ToList();
        }

        /// <summary>
        /// Gets the redirected <see cref="Domains.Domain"/> registered by <paramref name="address"/>, by default this is actually <paramref name="address"/>.
        /// </summary>
        /// <param name="address">The <see cref="Address"/> of the <see cref="Domains.Domain"/> to find the redirected <see cref="Domains.Domain"/> of.</param>
        /// <returns>The redirected <see cref="Domains.Domain"/> or the original <see cref="Domains.Domain"/>.</returns>
        public Domains.Domain GetRedirected(Address address) {
            // An address with no open redirection resolves to its own domain, which is null if it
            // is not registered.
            if(!this.originalToRedirected.ContainsKey(address)) {
                return this.domains.Get(address);
            }

            return this.domains.Get(this.originalToRedirected[address]);
        }

        /// <summary>
        /// Gets the original <see cref="Domains.Domain"/> registered by <paramref name="address"/>, by default this is actually <paramref name="address"/>.
        /// </summary>
        /// <param name="address">The <see cref="Address"/> of the <see cref="Domains.Domain"/> to find the original <see cref="Domains.Domain"/> of.</param>
        /// <returns>The original <see cref="Domains.Domain"/> or the redirected <see cref="Domains.Domain"/>.</returns>
        public Domains.Domain GetOriginal(Address address) {
            if(!this.redirectedToOriginal.ContainsKey(address)) {
                return this.domains.Get(address);
            }

            return this.domains.Get(this.redirectedToOriginal[address]);
        }

        /// <summary>
        /// Closes the mapping that was opened for the <see cref="Domains.Domain"/> identified by <paramref name="address"/>.
        /// </summary>
        /// <param name="address">The <see cref="Address"/> of the <see cref="Domains.Domain"/> to close mapping to or from.</param>
        /// <returns><c>true</c> if a mapping was closed, <c>false</c> otherwise.
        /// This value will be <c>false</c> if <paramref name="address"/> was not part of any existing mappings.</returns>
        public bool Unmap(Address address) {
            bool containsAddress = false;
            Address redirectedAddress;

            // Both directions are checked because the address may be the original of one mapping
            // or the redirected end of it; Map's one-mapping rule means at most one branch
            // matches.
            if (this.originalToRedirected.TryGetValue(address, out redirectedAddress)) {
                this.RemoveMapping(address, redirectedAddress);
                containsAddress = true;
            }

            Address originalAddress;
            if (this.redirectedToOriginal.TryGetValue(address, out originalAddress)) {
                this.RemoveMapping(originalAddress, address);
                containsAddress = true;
            }

            return containsAddress;
        }

        internal Dictionary<Address, Address> GetMappings() {
            return this.originalToRedirected.ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        private void RemoveMapping(Address original, Address redirected) {
            trace.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", original, redirected);
            this.originalToRedirected.Remove(original);
            this.redirectedToOriginal.Remove(redirected);

            // The entries are removed before this lookup, so a mapping whose domain has since been
            // unregistered is still closed, just without an Unmapped event.
            Domains.Domain originalDomain = this.domains.Get(original);
            Domains.Domain redirectDomain = this.domains.Get(redirected);

            if (originalDomain != null && redirectDomain != null) {
                this.OnUnmapped(new Domains.MappingEventArgs(originalDomain, redirectDomain));
            }
        }

        public event EventHandler<Domains.MappingEventArgs> Mapped;
        private void OnMapped(Domains.MappingEventArgs args) {
            // Reading the delegate into a local first means a handler removed on another thread
            // between the check and the call cannot cause a null invocation.
            var temp = this.Mapped;
            if(temp != null) {
                temp(this, args);
            }
        }

        public event EventHandler<Domains.MappingEventArgs> Unmapped;
        private void OnUnmapped(Domains.MappingEventArgs args) {
            var temp = this.Unmapped;
            if (temp != null) {
                temp(this, args);
            }
        }
    }
}
