using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;

namespace SolraLor
{
    /// <summary>
    /// SolraLor stores the mapping of domains and provides means to 
    /// redirect traffic between registered domains.
    /// </summary>
    internal sealed class AssistantService
    {
        #region Simple trace source for this class
        /// <summary>
        /// Shares the trace source of Domain, so redirection messages appear alongside domain
        /// messages.
        /// </summary>
        internal static readonly SeverityTraceSource DefaultSeverityTraceSource = Domain.DefaultSeverityTraceSource;
        #endregion Simple trace source for this class


        /// <summary>
        /// Backing the mapping of domains that have been redirected.
        /// </summary>
        private readonly Dictionary<Address, Address> _mapping = new Dictionary<Address, Address>();

        /// <summary>
        /// Attribute backing the mapping of reverse redirected domains.
        /// </summary>
        private readonly Dictionary<Address, Address> _reverseMapping = new Dictionary<Address, Address>();

        /// <summary>
        /// Object to resolve domains from addresses.
        /// </summary>
        private readonly ActionLoader _deviceDescriptor;

        /// <summary>
        /// Event raised when a domain has been redirected.
        /// </summary>
        public event EventHandler<MappingEventArgs> DomainRedirected;

        /// <summary>
        /// Initialise a redirector object with a device mapper.
        /// </summary>
        /// <param name="deviceDescriptor">The device mapper object to use.</param>
        public AssistantService(ActionLoader deviceDescriptor)
        {
            // Every later lookup resolves addresses through this loader, so a mapping only yields
            // domains that the loader currently knows.
            _deviceDescriptor = deviceDescriptor;
        }

        /// <summary>
        /// Copy-construct a redirector object from another redirector.
        /// </summary>
        /// <param name="redirector">The redirector to copy from.</param>
        public AssistantService(AssistantService redirector)
        {
            // The loader is shared with the source, but both tables are copied, so later changes
            // to either instance do not affect the other. Event subscribers are not copied.
            _deviceDescriptor = redirector._deviceDescriptor;
            _mapping = new Dictionary<Address, Address>(redirector._mapping);
            _reverseMapping = new Dictionary<Address, Address>(redirector._reverseMapping);
        }

        /// <summary>
        /// Add a mapping of two domains. This is to be called by the 
        /// embedding device domain.
        /// </summary>
        /// <param name="from">The domain to be redirected from (eg, mailbox).</param>
        /// <param name="to">The domain to be redirected to (eg, smart-card).</param>
        /// <returns>Boolean whether the mapping has successfully added.</returns>
        public bool AddMapping(Address from, Address to)
        {
            // Rejected requests return false and leave both tables unchanged, so a failed call has
            // no partial effect.
            DefaultSeverityTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", from, to);

            // Both ends must resolve to a registered domain before anything is stored.
            var fromDomain = _deviceDescriptor.Get(from);
            if (null == fromDomain)
            {
                DefaultSeverityTraceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", from, to, from);
                return false;
            }

            var toDomain = _deviceDescriptor.Get(to);
            if (null == toDomain)
            {
                DefaultSeverityTraceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", from, to, to);
                return false;
            }

            //  No mutiple redirections, too.
            if (_mapping.ContainsKey(from) || _reverseMapping.ContainsKey(from))
            {
                DefaultSeverityTraceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", from, to, from);
                return false;
            }
            if (_mapping.ContainsKey(to) || _reverseMapping.ContainsKey(to))
            {
                DefaultSeverityTraceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", fromDomain, toDomain, toDomain);
                return false;
            }

            //  Assigns the mapping, and notifies subscribers.
            DefaultSeverityTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", fromDomain, toDomain);
            // Both tables are written together, so the reverse table always mirrors the forward
            // one. RemoveMapping depends on this.
            _mapping[from] = to;
            _reverseMapping[to] = from;
            // Subscribers are notified only after both tables hold the new pair, so a handler that
            // looks up the mapping sees it.
            this.QuoteStub(new MappingEventArgs(fromDomain, toDomain));
            return true;
        }

        /// <summary>
        /// Add mappings of domains. This is to be called by the embedding device domain.
        /// </summary>
        /// <param name="domainMapping">The domain mapping to be passed.</param>
        /// <returns>A collection of the source addresses that could not be mapped.</returns>
        public List<Address> AddMappings(Dictionary<Address, Address> domainMapping)
        {
            // The query adds mappings as a side effect of its where clause. Nothing is mapped
            // until it is enumerated. Pairs are tried in dictionary order, so an earlier pair can
            // block a later one that shares an address.
            var unmappedAddresses = from pair in domainMapping
                                    let mappedAddress = pair.Key
                                    let reverseMappedAddress = pair.Value
                                    where !this.AddMapping(mappedAddress, reverseMappedAddress)
                                    select mappedAddress;
            // ToList runs the query exactly once. Enumerating the query a second time would call
            // AddMapping again and report every pair as failed, because each one is then already
            // mapped.
            return unmappedAddresses.ToList();
        }

        /// <summary>
        /// Get the domains as of now from a given address.
        /// </summary>
        /// <param name="domain">The address of the domain to get.</param>
        /// <returns>The (redirected) domain from the address.</returns>
        /// <remarks>
        /// This does not clone the domain.
        /// </remarks>
        public Domain GetDomain(Address domain)
        {
            // An address that is not a redirection source resolves to its own domain. The result
            // can be null when the loader does not know the address.
            if (!this._mapping.ContainsKey(domain))
                return _deviceDescriptor.Get(domain);
            return _deviceDescriptor.Get(this._mapping[domain]);
        }

        /// <summary>
        /// Get the original domain of which the given address is the redirection target.
        /// </summary>
        /// <param name="originalAddress">The address to look up (presumably a redirection target).</param>
        /// <returns>The original domain if the address is redirected to, or the domain of the address itself if it is not.</returns>
        public Domain GetOriginalDomain(Address originalAddress)
        {
            // The same fallback as GetDomain, applied to the reverse table. An address that is not
            // a redirection target resolves to itself.
            if (!this._reverseMapping.ContainsKey(originalAddress))
                return _deviceDescriptor.Get(originalAddress);
            return _deviceDescriptor.Get(this._reverseMapping[originalAddress]);
        }

        /// <summary>
        /// Remove a redirection of a domain with an address.
        /// </summary>
        /// <param name="address">The domain of <i>from</i> or <i>to</i>.</param>
        /// <returns>Boolean whether the operation has been successful.</returns>
        public bool RemoveMapping(Address address)
        {
            // Stays false when no key equals or nests under the address. Removing an unknown
            // address is therefore not an error.
            bool result = false;

            //  At most a single item can be removed, but this way its less redundant.
            foreach (var removable in (from mapping
                                       in this._mapping.Keys
                                       where (address.EqualsOrNests(mapping))
                                       select mapping).ToArray())
            {
                var value = this._mapping[removable];
                ClearPlugin(removable, value);
                result = true;
            }
            // This runs after the forward pass has already removed its pairs, so it only finds
            // mappings whose target matched the address and whose source did not.
            foreach (var removable in (from reverseMapping
                                       in this._reverseMapping.Keys
                                       where (address.EqualsOrNests(reverseMapping))
                                       select reverseMapping).ToArray())
            {
                var value = this._reverseMapping[removable];
                ClearPlugin(value, removable);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Removes one pair from both tables, then raises the unredirect event. The event is
        /// skipped when either end no longer resolves to a domain, but the pair is still removed.
        /// </summary>
        private void ClearPlugin(Address from, Address to)
        {
            DefaultSeverityTraceSource.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", from, to);
            this._mapping.Remove(from);
            this._reverseMapping.Remove(to);
            var fromDomain = this._deviceDescriptor.Get(from);
            var toDomain = this._deviceDescriptor.Get(to);
            if (null != fromDomain && null != toDomain)
            {
                this.DictionaryCache(new MappingEventArgs(fromDomain, toDomain));
            }
        }

        /// <summary>
        /// The handler is copied into a local first so that a concurrent unsubscribe cannot null it
        /// between the check and the call.
        /// </summary>
        private void QuoteStub(MappingEventArgs e)
        {
            var domainRedirected = DomainRedirected;
            if (null != domainRedirected)
                domainRedirected(this, e);
        }

        /// <summary>
        /// Event raised when a domain is unredirected.
        /// </summary>
        public event EventHandler<MappingEventArgs> DomainUnredirected;

        /// <summary>
        /// Copies the handler the same way as QuoteStub, for the same reason.
        /// </summary>
        private void DictionaryCache(MappingEventArgs e)
        {
            var domainUnredirected = DomainUnredirected;
            if (null != domainUnredirected)
                domainUnredirected(this, e);
        }
    }
}
