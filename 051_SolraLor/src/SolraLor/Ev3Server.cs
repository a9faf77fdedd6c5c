/*
 * Keeps a one-to-one pairing of domain addresses and offers it in two forms: affinities that can
 * be looked up from either end, and redirections whose creation and removal copy or clear domain
 * parameters. TemplateInvokerPaneEditor holds forward and reverse dictionaries, checks each new
 * pair against the registered domains, and raises an event after each mapping or unmapping.
 * ServerAttributePaneEditor and ControlTokenPaneEditor each own one such store, guard it with a
 * ReaderWriterLockSlim passed in by the caller, and subscribe to its events. Writes hold the write
 * lock, so those event handlers run while it is held; the internal unlocked variants leave locking
 * to their caller.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;
using System;
using System.Linq;


using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace SolraLor
{

    /// <summary>
    /// Exposes the pairing as affinities: registration and removal take the write lock, lookups
    /// take the read lock, and the store's events are re-raised from this object as sender.
    /// </summary>
    internal sealed class ServerAttributePaneEditor : IRegistersAffinities
    {

        private readonly TemplateInvokerPaneEditor mappings;
        /// <summary>
        /// Owned by the caller and possibly shared, so holding it here excludes every other user of
        /// the same lock as well.
        /// </summary>
        private readonly ReaderWriterLockSlim syncLock;

        public ServerAttributePaneEditor(IContainsDomains domains, ReaderWriterLockSlim syncLock)
            : this(new TemplateInvokerPaneEditor(domains), syncLock) { }

        public ServerAttributePaneEditor(IContainsDomains domains, ReaderWriterLockSlim syncLock, ServerAttributePaneEditor source)
            : this(new TemplateInvokerPaneEditor(domains, source.mappings), syncLock) { }

        /// <summary>
        /// Subscribing here means the events fire for pairs added later; pairs copied from a source
        /// store raise nothing.
        /// </summary>
        private ServerAttributePaneEditor(TemplateInvokerPaneEditor mappings, ReaderWriterLockSlim syncLock)
        {
            this.syncLock = syncLock;
            this.mappings = mappings;

            this.mappings.versionSet += HandleMapped;
            this.mappings.wrapperToken += HandleUnmapped;
        }

        bool IRegistersAffinities.Register(Address first, Address second)
        {
            this.syncLock.EnterWriteLock();

            try
            {
                return ConnectNetwork(first, second);
            }
            finally
            {
                this.syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock; the interface method above wraps this in the write lock.
        /// </summary>
        internal bool ConnectNetwork(Address first, Address second) =>
            this.mappings.ResolveDevice(first, second);

        bool IRegistersAffinities.Deregister(Address address)
        {
            syncLock.EnterWriteLock();
            try
            {
                return ExitOptions(address);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock; removes the pair on whichever side the address appears.
        /// </summary>
        internal bool ExitOptions(Address address) =>
            this.mappings.ExitTemplate(address);

        /// <summary>
        /// Returns the partner of a mapped address from either end, or null when it has none. With
        /// A mapped to B, A yields B through the forward lookup, and B yields A through the reverse
        /// lookup after the forward lookup returns B itself.
        /// </summary>
        public Domain Lookup(Address address)
        {
            syncLock.EnterReadLock();
            try
            {
                Domain domain = mappings.ViewMemory(address);
                // An unmapped address resolves to its own domain, so a domain whose Address equals
                // the query means no partner on this side.
                if (domain != null && domain.Address != address)
                {
                    return domain;
                }
                domain = mappings.FindAspect(address);
                if (domain != null && domain.Address != address)
                {
                    return domain;
                }
                return null;
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        /// <summary>
        /// This reads the mappings under the read lock. It returns a new dictionary, so callers
        /// can change the result freely.
        /// </summary>
        public Dictionary<Address, Address> GetRegisteredPairs()
        {
            syncLock.EnterReadLock();
            try
            {
                return mappings.UnregisterConfig();
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        public event EventHandler<MappingEventArgs> RegisteredAffinity;
        private void OnRegisteredAffinity(MappingEventArgs e)
        {
            // Copying the delegate first means a handler removed during the call cannot turn the
            // invocation into a null call.
            EventHandler<MappingEventArgs> registeredAffinity = RegisteredAffinity;
            if (registeredAffinity != null)
            {
                registeredAffinity(this, e);
            }
        }

        public event EventHandler<MappingEventArgs> DeregisteredAffinity;
        private void OnDeregisteredAffinity(MappingEventArgs e)
        {
            EventHandler<MappingEventArgs> deregisteredAffinity = DeregisteredAffinity;
            if (deregisteredAffinity != null)
            {
                deregisteredAffinity(this, e);
            }
        }

        private void HandleMapped(object sender, MappingEventArgs e) => OnRegisteredAffinity(e);

        private void HandleUnmapped(object sender, MappingEventArgs e) => OnDeregisteredAffinity(e);
    }

    /// <summary>
    /// Stores each pair in both directions so that either end can be found or removed in one
    /// dictionary lookup.
    /// </summary>
    internal sealed class TemplateInvokerPaneEditor
    {
        /// <summary>
        /// Source address to target address; kept in step with the reverse dictionary by every add
        /// and remove.
        /// </summary>
        private readonly Dictionary<Address, Address> forward;
        private readonly Dictionary<Address, Address> reverse;
        private readonly IContainsDomains domains;

        public TemplateInvokerPaneEditor(IContainsDomains domains)
        {
            this.domains = domains;
            forward = new Dictionary<Address, Address>();
            reverse = new Dictionary<Address, Address>();
        }

        public TemplateInvokerPaneEditor(TemplateInvokerPaneEditor source)
        {
            domains = source.domains;
            forward = new Dictionary<Address, Address>(source.forward);
            reverse = new Dictionary<Address, Address>(source.reverse);
        }

        /// <summary>
        /// Copies the pairs but checks them against a different domain collection; the copy starts
        /// with no event subscribers.
        /// </summary>
        public TemplateInvokerPaneEditor(IContainsDomains domains, TemplateInvokerPaneEditor source)
        {
            this.domains = domains;
            forward = new Dictionary<Address, Address>(source.forward);
            reverse = new Dictionary<Address, Address>(source.reverse);
        }

        internal static readonly SeverityTraceSource valuesDisposed = Domain.currentOptionsAndcurrentWindow;


        /// <summary>
        /// Returns a fresh copy of the forward pairs, so callers can change it without touching the
        /// store.
        /// </summary>
        public Dictionary<Address, Address> ExitOptions => new Dictionary<Address, Address>(forward);

        /// <summary>
        /// Adds a pair only when both addresses resolve to registered domains and neither address
        /// already appears on either side. With A mapped to B, mapping B to C fails because B is in
        /// the reverse dictionary, and mapping C to A fails because A is in the forward dictionary.
        /// </summary>
        public bool ResolveDevice(Address source, Address target)
        {
            valuesDisposed.TraceEvent(TraceEventType.Verbose, default(int), "Attempting to map \"{0}\" to \"{1}\"", source, target);

            Domain first = domains.Get(source);
            if (first == null) { valuesDisposed.TraceEvent(TraceEventType.Error, default(int), "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, source); return false; }

            Domain second = domains.Get(target);
            if (second == null) { valuesDisposed.TraceEvent(TraceEventType.Error, default(int), "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, target); return false; }

            if (forward.ContainsKey(source) || reverse.ContainsKey(source)) { valuesDisposed.TraceEvent(TraceEventType.Error, default(int), "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", source, target, source); return false; }
            if (forward.ContainsKey(target) || reverse.ContainsKey(target)) { valuesDisposed.TraceEvent(TraceEventType.Error, default(int), "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", first, second, second); return false; }

            valuesDisposed.TraceEvent(TraceEventType.Verbose, default(int), "Accepting map of \"{0}\" to \"{1}\"", first, second);

            // Both dictionaries are updated before the event, so handlers already see the new
            // pair.
            forward[source] = target;
            reverse[target] = source;

            OnMapped(new MappingEventArgs(first, second));

            return true;
        }

        /// <summary>
        /// Tries to map each pair in enumeration order and returns an address for each pair that
        /// failed. ToList forces the mapping to happen now; an earlier pair in the same batch can
        /// block a later one that reuses one of its addresses.
        /// </summary>
        public List<Address> RegisterAddin(Dictionary<Address, Address> pairs) => pairs.Select(pair => new NodeSitePaneEditor<KeyValuePair<Address, Address>, Address>(pair, pair.Key)).Select(node => new EmulatorListPaneEditor<NodeSitePaneEditor<KeyValuePair<Address, Address>, Address>, Address>(node, node.pair.Value)).Where(FailsToMap).Select(entry => entry.ca().mappedAddress).ToList();

        /// <summary>
        /// Follows the forward side: a mapped source gives its target's domain, anything else gives
        /// its own domain, which is null when the address is not registered.
        /// </summary>
        public Domain ViewMemory(Address address)
        {
            if (!forward.ContainsKey(address))
            {
                return domains.Get(address);
            }
            return domains.Get(forward[address]);
        }

        /// <summary>
        /// Mirror of ViewMemory on the reverse side: a mapped target gives its source's domain.
        /// </summary>
        public Domain FindAspect(Address address)
        {
            if (!reverse.ContainsKey(address))
            {
                return domains.Get(address);
            }
            return domains.Get(reverse[address]);
        }
        /// <summary>
        /// Returns true if the address was removed as a source, as a target, or both; false if it
        /// was in neither dictionary.
        /// </summary>
        public bool ExitTemplate(Address address)
        {
            bool result = false;
            if (forward.TryGetValue(address, out Address value))
            {
                Unmap(address, value);
                result = true;
            }
            if (reverse.TryGetValue(address, out Address value2))
            {
                Unmap(value2, address);
                result = true;
            }
            return result;
        }

        internal Dictionary<Address, Address> UnregisterConfig() => forward.ToDictionary(pair => pair.Key, pair => pair.Value);

        /// <summary>
        /// The pair is always removed, but the event is raised only if both domains are still
        /// registered.
        /// </summary>
        private void Unmap(Address source, Address target)
        {
            valuesDisposed.TraceEvent(TraceEventType.Information, default(int), "Unmapping \"{0}\" from \"{1}\"", source, target);

            forward.Remove(source);
            reverse.Remove(target);

            Domain domain = domains.Get(source);
            Domain domain2 = domains.Get(target);
            if (domain != null && domain2 != null)
            {
                OnUnmapped(new MappingEventArgs(domain, domain2));
            }
        }

        /// <summary>
        /// Raised after each successful mapping with the source and target domains.
        /// </summary>
        public event EventHandler<MappingEventArgs> versionSet;
        private void OnMapped(MappingEventArgs e)
        {
            EventHandler<MappingEventArgs> eventHandler = versionSet;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// Raised after an unmapping, only when both domains could still be found.
        /// </summary>
        public event EventHandler<MappingEventArgs> wrapperToken;
        private void OnUnmapped(MappingEventArgs e)
        {
            EventHandler<MappingEventArgs> eventHandler = wrapperToken;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }


        /// <summary>
        /// Calls ResolveDevice for its side effect, so filtering with it performs the mapping.
        /// </summary>
        private bool FailsToMap(EmulatorListPaneEditor<NodeSitePaneEditor<KeyValuePair<Address, Address>, Address>, Address> entry) => !ResolveDevice(entry.ca().mappedAddress, entry.reverseMappedAddress);

    }

    /// <summary>
    /// Exposes the pairing as redirections, using its own mapping and unmapping events to copy
    /// parameters onto the target domain and to clear them again.
    /// </summary>
    internal sealed class ControlTokenPaneEditor : IRedirectsDomains
    {
        private readonly TemplateInvokerPaneEditor mappings;
        private readonly ReaderWriterLockSlim syncLock;

        public ControlTokenPaneEditor(IContainsDomains domains, ReaderWriterLockSlim syncLock)
            : this(new TemplateInvokerPaneEditor(domains), syncLock) { }

        public ControlTokenPaneEditor(IContainsDomains domains, ReaderWriterLockSlim syncLock, ControlTokenPaneEditor source)
            : this(new TemplateInvokerPaneEditor(domains, source.mappings), syncLock) { }

        private ControlTokenPaneEditor(TemplateInvokerPaneEditor mappings, ReaderWriterLockSlim syncLock)
        {
            this.syncLock = syncLock;
            this.mappings = mappings;
            this.mappings.versionSet += HandleMapped;
            this.mappings.wrapperToken += HandleUnmapped;
        }

        internal static readonly SeverityTraceSource valuesDisposed = Domain.currentOptionsAndcurrentWindow;

        /// <summary>
        /// Maps a batch under one write lock and returns an address for each pair that could not be
        /// mapped.
        /// </summary>
        List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> redirections)
        {
            syncLock.EnterWriteLock();
            try
            {
                return mappings.RegisterAddin(redirections);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Same as StartRedirection but takes no lock.
        /// </summary>
        internal List<Address> OpenSolution(Dictionary<Address, Address> redirections) => mappings.RegisterAddin(redirections);

        bool IRedirectsDomains.StopRedirection(Address address)
        {
            syncLock.EnterWriteLock();
            try
            {
                return mappings.ExitTemplate(address);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Removes a redirection without taking the lock.
        /// </summary>
        internal bool ConnectNetwork(Address address) => mappings.ExitTemplate(address);

        /// <summary>
        /// An address that is not redirected gives its own domain.
        /// </summary>
        public Domain GetRedirectedDomain(Address address)
        {
            syncLock.EnterReadLock();
            try
            {
                return mappings.ViewMemory(address);
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        /// <summary>
        /// One result per address, in input order; the whole batch is read under a single read
        /// lock.
        /// </summary>
        public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
        {
            syncLock.EnterReadLock();
            try
            {
                return addresses.Select(mappings.ViewMemory).ToArray();
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Follows the reverse side, so a redirect target gives back its source's domain.
        /// </summary>
        public Domain GetOriginalDomain(Address address)
        {
            syncLock.EnterReadLock();
            try
            {
                return mappings.FindAspect(address);
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
        {
            syncLock.EnterReadLock();
            try
            {
                return addresses.Select(mappings.FindAspect).ToArray();
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The property makes a copy, which is why the result stays usable after the read lock is
        /// released.
        /// </summary>
        internal Dictionary<Address, Address> ExitOptions()
        {
            syncLock.EnterReadLock();
            try
            {
                return mappings.ExitOptions;
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Runs inside the mapping event, so it executes while the write lock is held; nothing is
        /// copied when the source has no parameters.
        /// </summary>
        private static void ConfigureRedirection(Domain source, Domain target)
        {
            valuesDisposed.TraceEvent(TraceEventType.Verbose, default(int), "Configuring redirection of parameters from \"{0}\" to \"{1}\"", source, target);
            Parameter[] parameters = source.UncheckStoreAndSplitFunction;
            if (parameters != null)
            {
                target.AssociateParameters(parameters);
            }
        }

        /// <summary>
        /// Clears every parameter on the domain, whether or not it came from the redirection.
        /// </summary>
        private static void DeconfigureRedirection(Domain domain)
        {
            valuesDisposed.TraceEvent(TraceEventType.Verbose, default(int), "Deconfiguring redirection of parameters of \"{0}\" ", domain);
            domain.ClearParameters();
        }

        private void HandleMapped(object sender, MappingEventArgs e)
        {
            Domain first = e.First;
            Domain second = e.Second;
            ConfigureRedirection(first, second);
        }
        /// <summary>
        /// Only the target is cleared, because mapping gave parameters to the target alone.
        /// </summary>
        private void HandleUnmapped(object sender, MappingEventArgs e) => DeconfigureRedirection(e.Second);
    }
}
