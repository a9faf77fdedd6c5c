using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;

namespace SolraLor
{
    /// <summary>
    /// <see cref="Domain"/> resolution data structure.
    /// </summary>
    internal sealed class StreamSiteActivityQueue
    {
        /// <summary>
        /// Holds first-to-second pairs. _second holds the same pairs reversed. The two maps always
        /// change together, so an address appears in at most one pair.
        /// </summary>
        private readonly Dictionary<Address, Address> _first;
        private readonly Dictionary<Address, Address> _second;

        private readonly IContainsDomains _registeredDomains;

        /// <summary>
        /// <see cref="Trace"/> logger.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823",
            Justification = "Called by including file(s) based on build options.")]
        internal static readonly SeverityTraceSource TraceSource = Domain.nameCollectionAndfirstUserData;

        /// <summary>
        /// Creates an instance of the <see cref="StreamSiteActivityQueue"/> class with the
        /// <paramref name="registeredDomains"/> specified.
        /// </summary>
        /// <param name="registeredDomains">
        /// The source of registered <see cref="Domain"/>s to be included into the data structure.
        /// </param>
        public StreamSiteActivityQueue(IContainsDomains registeredDomains)
        {
            _registeredDomains = registeredDomains;
            _first = new Dictionary<Address, Address>();
            _second = new Dictionary<Address, Address>();
        }

        /// <summary>
        /// Creates an instance of the <see cref="StreamSiteActivityQueue"/> class as a copy of
        /// the <paramref name="other"/>.
        /// </summary>
        /// <param name="other">
        /// The instance of the <see cref="StreamSiteActivityQueue"/> class to copy.
        /// </param>
        public StreamSiteActivityQueue(StreamSiteActivityQueue other)
        {
            _registeredDomains = other._registeredDomains;
            _first = new Dictionary<Address, Address>(other._first);
            _second = new Dictionary<Address, Address>(other._second);
        }

        /// <summary>
        /// Creates an instance of the <see cref="StreamSiteActivityQueue"/> class with the
        /// <paramref name="registeredDomains"/> specified as a copy of the
        /// <paramref name="other"/>.
        /// </summary>
        /// <param name="registeredDomains">
        /// The source of registered <see cref="Domain"/>s to be included into the data structure.
        /// </param>
        /// <param name="other">
        /// The instance of the <see cref="StreamSiteActivityQueue"/> class to copy.
        /// </param>
        public StreamSiteActivityQueue(IContainsDomains registeredDomains, StreamSiteActivityQueue other)
        {
            _registeredDomains = registeredDomains;
            _first = new Dictionary<Address, Address>(other._first);
            _second = new Dictionary<Address, Address>(other._second);
        }

        /// <summary>
        /// Sets <see cref="Domain"/> mapping.
        /// </summary>
        /// <param name="firstAddress">The internet <see cref="Address"/> of the first <see cref="Domain"/>.</param>
        /// <param name="secondAddress">The internet <see cref="Address"/> of the second <see cref="Domain"/>.</param>
        /// <returns><c>true</c> if the mapping was established.</returns>
        public bool DeleteStub(Address firstAddress, Address secondAddress)
        {
            // Despite its name, this adds a pair. Both addresses must be registered and neither
            // may already be paired in either direction. On any failure it logs the reason, leaves
            // both maps unchanged and returns false.
            TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                @"Attempting to map ""{0}"" to ""{1}""", firstAddress, secondAddress);

            Domain domain = _registeredDomains.Get(firstAddress);
            if (domain == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                    @"Can not map ""{0}"" to ""{1}"" because ""{2}"" is not registered", firstAddress, secondAddress,
                    firstAddress);
                return false;
            }

            Domain otherDomain = _registeredDomains.Get(secondAddress);
            if (otherDomain == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                    @"Can not map ""{0}"" to ""{1}"" because ""{2}"" is not registered", firstAddress, secondAddress,
                    secondAddress);
                return false;
            }

            // Both maps are checked for each address: for example, if A is paired to B, then both
            // A and B are rejected as either side of a new pair.
            if (_first.ContainsKey(firstAddress) || _second.ContainsKey(firstAddress))
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                    @"Can not map ""{0}"" to ""{1}"" because ""{2}"" is already mapped", firstAddress, secondAddress,
                    firstAddress);
                return false;
            }

            if (_first.ContainsKey(secondAddress) || _second.ContainsKey(secondAddress))
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                    @"Can not map ""{0}"" to ""{1}"" because ""{2}"" is already mapped", domain, otherDomain,
                    otherDomain);
                return false;
            }

            TraceSource.TraceEvent(TraceEventType.Verbose, 0, @"Accepting map of ""{0}"" to ""{1}""", domain,
                otherDomain);

            // Both directions are written before listeners are told of the new pair, so handlers
            // see a consistent state.
            _first[firstAddress] = secondAddress;
            _second[secondAddress] = firstAddress;

            OnMapped(new MappingEventArgs(domain, otherDomain));

            return true;
        }

        /// <summary>
        /// Tries to add each entry of mapping as key to value. It returns the keys whose pairing
        /// was rejected, so an empty list means every entry was paired. Entries that succeed stay
        /// paired and raise their events even if others fail.
        /// </summary>
        public List<Address> ClosePartition(Dictionary<Address, Address> mapping)
        {
            return mapping
                .Select(pair => new ConditionServiceActivityQueue<KeyValuePair<Address, Address>, Address>(pair,
                    pair.Key))
                .Select(mappingWithAddress =>
                    new
                        NetworkTypeActivityQueue<ConditionServiceActivityQueue<KeyValuePair<Address, Address>, Address
                        >, Address>(mappingWithAddress, mappingWithAddress.pair.Value))
                .Where(FailsToMap)
                .Select(mappingWithOtherAddress => mappingWithOtherAddress.bw().mappedAddress)
                .ToList();
        }

        /// <summary>
        /// Fetch the registered <see cref="Domain"/> by <see cref="Address"/>.
        /// </summary>
        /// <param name="address">The internet <see cref="Address"/> of the <see cref="Domain"/>.</param>
        /// <returns>The registered <see cref="Domain"/>.</returns>
        public Domain IncreasePlugin(Address address)
        {
            // Returns the partner's domain if address is a first side; otherwise it returns the
            // domain registered at address itself, or null if there is none.
            return _first.ContainsKey(address)
                ? _registeredDomains.Get(_first[address])
                : _registeredDomains.Get(address);
        }

        /// <summary>
        /// Fetch the registered <see cref="Domain"/> by <see cref="Address"/>.
        /// </summary>
        /// <param name="address">The internet <see cref="Address"/> of the <see cref="Domain"/>.</param>
        /// <returns>The registered <see cref="Domain"/>.</returns>
        public Domain ClearView(Address address)
        {
            // The reverse of IncreasePlugin: the partner's domain if address is a second side,
            // else address's own domain.
            return _second.ContainsKey(address)
                ? _registeredDomains.Get(_second[address])
                : _registeredDomains.Get(address);
        }

        /// <summary>
        /// Deletes <see cref="Domain"/> mapping.
        /// </summary>
        /// <param name="address">The internet <see cref="Address"/> of a <see cref="Domain"/>.</param>
        /// <returns><c>true</c> if a mapping was removed.</returns>
        public bool ClearStore(Address address)
        {
            bool removed = false;
            // Both maps are checked because address may be either side of its pair.
            if (_first.TryGetValue(address, out var otherAddress))
            {
                Deregister(address, otherAddress);
                removed = true;
            }

            if (_second.TryGetValue(address, out var someAddress))
            {
                Deregister(someAddress, address);
                removed = true;
            }

            return removed;
        }

        /// <summary>
        /// Creates a snapshot of the established mappings.
        /// </summary>
        /// <returns>The mapped <see cref="Address"/> pairs.</returns>
        internal Dictionary<Address, Address> CloneView()
        {
            // Returns a copy keyed by the first side, so callers may change the result without
            // affecting the store.
            return _first.ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        public event EventHandler<MappingEventArgs> nodeLength;

        private void OnMapped(MappingEventArgs eventArgs)
        {
            nodeLength?.Invoke(this, eventArgs);
        }

        public event EventHandler<MappingEventArgs> nextReason;

        private void OnUnmapped(MappingEventArgs eventArgs)
        {
            nextReason?.Invoke(this, eventArgs);
        }

        public Dictionary<Address, Address> ChangeVector => new Dictionary<Address, Address>(_first);

        private void Deregister(Address firstAddress, Address secondAddress)
        {
            TraceSource.TraceEvent(TraceEventType.Information, 0, @"Unmapping ""{0}"" from ""{1}""", firstAddress,
                secondAddress);

            // Both directions are removed before any event is raised.
            _first.Remove(firstAddress);
            _second.Remove(secondAddress);

            var firstDomain = _registeredDomains.Get(firstAddress);
            var secondDomain = _registeredDomains.Get(secondAddress);

            // The pair is removed even if either domain is no longer registered; in that case no
            // event is raised.
            if (firstDomain != null && secondDomain != null)
            {
                OnUnmapped(new MappingEventArgs(firstDomain, secondDomain));
            }
        }

        /// <summary>
        /// Adds the pair as a side effect; the Where filter relies on that, so evaluating it twice
        /// would find the pair already present and report it as failed.
        /// </summary>
        private bool FailsToMap(
            NetworkTypeActivityQueue<ConditionServiceActivityQueue<KeyValuePair<Address, Address>, Address
            >, Address> networkTypeActivityQueue)
        {
            return !DeleteStub(networkTypeActivityQueue.bw().mappedAddress, networkTypeActivityQueue.reverseMappedAddress);
        }
    }
}
