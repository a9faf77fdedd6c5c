#region Using Directives

using PRIRORA.Severity;

#endregion

namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    internal abstract class DeploymentTreeMemoryResolver : IHasSubDomains, IGetsDomains
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentTreeMemoryResolver" /> class.
        /// </summary>
        protected DeploymentTreeMemoryResolver()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the SubDomains.
        /// </summary>
        /// <value>The SubDomains.</value> 
        public IEnumerable<Domain> SubDomains
        {
            // Always empty: this resolver exposes no sub domains of its own.
            get
            {
                yield break;
            }
        }

        /// <summary>
        /// Gets the arrangement of the sub domains.
        /// </summary>
        public abstract IODevice.Arrangement ArrangementOfSubDomains
        {
            get;
        }

        #endregion

        #region IGetsDomains Methods

        public abstract Domain Get(Address address);

        #endregion

        #region Public Methods

        public abstract Address Resolve(DomainName domainName, RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.Direct);

        public abstract DomainName Lookup(Address address, List<String> fields);

        #endregion
    }

    internal abstract class EditorDesignerMemoryResolver : IGetsDomains
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditorDesignerMemoryResolver" /> class.
        /// </summary>
        protected EditorDesignerMemoryResolver()
        {
        }

        #region IGetsDomains Methods

        public abstract Domain Get(Address address);

        #endregion

        #region Public Methods

        /// <summary>
        /// Resolves the specified domain name.
        /// </summary>
        /// <param name="domainName">Name of the domain.</param>
        /// <param name="ioStyle">The ioStyle.</param>
        /// <returns>The address.</returns>
        public Address Resolve(DomainName domainName, RoutingAssignerArgs.IoStyle ioStyle)
        {
            // Always returns Address.FullyMasked whatever the name or style.
            return Address.FullyMasked;
        }

        /// <summary>
        /// Reverses the label.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="fields">The fields.</param>
        /// <returns>The domain name.</returns>
        public DomainName Lookup(Address address, List<String> fields)
        {
            // Always returns DomainName.Blank whatever the address or fields.
            return DomainName.Blank;
        }

        #endregion
    }

    /// <summary>
    /// Service:
    ///     Registers and apply the supplied map to the memory.
    /// Responsibility:
    ///     New instance of this style keeps the previous mapping and applies the new mapping over the memorized programs.
    /// </summary>

    internal sealed class GroupEditorMemoryResolver : IRegistersAffinities
    {
        private readonly QueueTokenMemoryResolver mappingMgr;
        private readonly ReaderWriterLockSlim rwLock;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupEditorMemoryResolver" /> class.
        /// </summary>
        /// <param name="memory">The memory.</param>
        /// <param name="lockSlim">The lock guarding the mapping.</param>
        public GroupEditorMemoryResolver(VectorTypeMemoryResolver memory, ReaderWriterLockSlim lockSlim)
            : this(new QueueTokenMemoryResolver(memory), lockSlim)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupEditorMemoryResolver" /> class.
        /// </summary>
        /// <param name="memory">The memory.</param>
        /// <param name="lockSlim">The lock guarding the mapping.</param>
        /// <param name="other">The resolver whose mapping is copied.</param>
        public GroupEditorMemoryResolver(VectorTypeMemoryResolver memory, ReaderWriterLockSlim lockSlim, GroupEditorMemoryResolver other)
            : this(new QueueTokenMemoryResolver(memory, other.mappingMgr), lockSlim)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupEditorMemoryResolver" /> class.
        /// </summary>
        /// <param name="mappingManager">The mapping.</param>
        /// <param name="lockSlim">The lock guarding the mapping.</param>
        private GroupEditorMemoryResolver(QueueTokenMemoryResolver mappingManager, ReaderWriterLockSlim lockSlim)
        {
            rwLock = lockSlim;
            mappingMgr = mappingManager;
            // Events from the mapping manager are forwarded with this resolver as the sender, so
            // subscribers see the public RegisteredAffinity and DeregisteredAffinity events.
            mappingMgr.childSession += OnMapped;
            mappingMgr.rootGenerator += OnUnmapped;
        }

        #region Events:

        /// <summary>
        /// Event fired when programs are mapped.
        /// </summary>
        public event EventHandler<MappingEventArgs> RegisteredAffinity
        {
            add
            {
                // The add and remove accessors swap the delegate with a compare-and-exchange loop,
                // so concurrent subscribers never lose each other's handlers without needing a
                // lock. The loop retries whenever another thread changed the field between the
                // read and the swap.
                EventHandler<MappingEventArgs> orgValue;
                EventHandler<MappingEventArgs> newValue;
                do
                {
                    orgValue = registeredAffinity;
                    newValue = (EventHandler<MappingEventArgs>)Delegate.Combine(orgValue, value);
                } while (orgValue != Interlocked.CompareExchange(ref registeredAffinity, newValue, orgValue));
            }

            remove
            {
                EventHandler<MappingEventArgs> orgValue;
                EventHandler<MappingEventArgs> newValue;
                do
                {
                    orgValue = registeredAffinity;
                    newValue = (EventHandler<MappingEventArgs>)Delegate.Remove(orgValue, value);
                } while (orgValue != Interlocked.CompareExchange(ref registeredAffinity, newValue, orgValue));
            }
        }

        /// <summary>
        /// Event fired when programs are unmapped.
        /// </summary>
        public event EventHandler<MappingEventArgs> DeregisteredAffinity
        {
            add
            {
                EventHandler<MappingEventArgs> orgValue;
                EventHandler<MappingEventArgs> newValue;
                do
                {
                    orgValue = deregisteredAffinity;
                    newValue = (EventHandler<MappingEventArgs>)Delegate.Combine(orgValue, value);
                } while (orgValue != Interlocked.CompareExchange(ref deregisteredAffinity, newValue, orgValue));
            }

            remove
            {
                EventHandler<MappingEventArgs> orgValue;
                EventHandler<MappingEventArgs> newValue;
                do
                {
                    orgValue = deregisteredAffinity;
                    newValue = (EventHandler<MappingEventArgs>)Delegate.Remove(orgValue, value);
                } while (orgValue != Interlocked.CompareExchange(ref deregisteredAffinity, newValue, orgValue));
            }
        }
        private EventHandler<MappingEventArgs> registeredAffinity;

        /// <summary>
        /// Raises the <see cref="RegisteredAffinity"/> event.
        /// </summary>
        /// <param name="args">The <see cref="PRIRORA.SolraLor.Domains.MappingEventArgs"/> instance containing the event data.</param>
        private void OnRegisteredAffinity(MappingEventArgs args)
        {
            // The field is copied to a local first so a handler removed on another thread after
            // the null check cannot cause a null invocation.
            EventHandler<MappingEventArgs> handler = registeredAffinity;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private EventHandler<MappingEventArgs> deregisteredAffinity;

        /// <summary>
        /// Raises the <see cref="DeregisteredAffinity"/> event.
        /// </summary>
        /// <param name="args">The <see cref="PRIRORA.SolraLor.Domains.MappingEventArgs"/> instance containing the event data.</param>
        private void OnDeregisteredAffinity(MappingEventArgs args)
        {
            EventHandler<MappingEventArgs> handler = deregisteredAffinity;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion

        #region IRegistersAffinity Implementation

        /// <summary>
        /// Registers that <paramref name="fromAddress"/> should be mapped to <paramref name="toAddress"/>.
        /// </summary>
        /// <param name="fromAddress">The <see cref="Address"/> to register.</param>
        /// <param name="toAddress">The <see cref="Address"/> to map <paramref name="fromAddress"/> to.</param>
        /// <returns>True if the registration succeeded or false otherwise.</returns>
        bool IRegistersAffinities.Register(Address fromAddress, Address toAddress)
        {
            // The write lock covers the whole check-and-insert in JoinVector so two registrations
            // cannot both pass the 1-1 checks for the same address. The mapped event is raised
            // while this lock is held, so a handler that tries to take the same lock again will
            // fail or block.
            rwLock.EnterWriteLock();

            try
            {
                return ListProcess(fromAddress, toAddress);
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Calls <see cref="QueueTokenMemoryResolver.JoinVector"/>.
        /// </summary>
        /// <param name="fromAddress">The<see cref="Address"/> to process.</param>
        /// <param name="toAddress">The <see cref="Address"/> to map <paramref name="fromAddress"/> to.</param>
        /// <returns>True if the registration is allowed or false otherwise.</returns>
        internal bool ListProcess(Address fromAddress, Address toAddress)
        {
            return mappingMgr.JoinVector(fromAddress, toAddress);
        }

        /// <summary>
        /// Locks the mapping lock and calls <see cref="JoinVector"/>.
        /// </summary>
        /// <param name="address">The <see cref="PRIRORA.SolraLor.Address"/> to deregister.</param>
        /// <returns>True if the deregistration is allowed or false otherwise.</returns>
        bool IRegistersAffinities.Deregister(Address address)
        {
            // Deregistration removes entries from both tables and raises the unmapped event while
            // the write lock is held.
            rwLock.EnterWriteLock();

            try
            {
                return JoinVector(address);
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Calls <see cref="QueueTokenMemoryResolver.ViewPartition"/>.
        /// </summary>
        /// <param name="address">The value to look up in the mapping tables.</param>
        /// <returns>True if deregistration was allowed or false otherwise.</returns>
        internal bool JoinVector(Address address)
        {
            return mappingMgr.ViewPartition(address);
        }

        #endregion Registration

        #region Public Methods

        /// <summary>
        /// Returns a <see cref="PRIRORA.SolraLor.Domains.Domain"/> that was mapped to <paramref name="address"/> (or locally registration for <paramref name="address"/> if not mapped).
        /// </summary>
        /// <param name="address">The <see cref="PRIRORA.SolraLor.Address"/> to get a <see cref="PRIRORA.SolraLor.Domains.Domain"/> for.</param>
        /// <returns>A <see cref="PRIRORA.SolraLor.Domains.Domain"/> that's mapped to <paramref name="address"/> (or locally registration for <paramref name="address"/> if not mapped).</returns>
        public Domain Lookup(Address address)
        {
            // Read lock only: Lookup never changes the tables, so many lookups may run while no
            // Register or Deregister holds the write lock.
            rwLock.EnterReadLock();
            try
            {
                // RebuildControl and DisableRegistry fall back to the address's own domain, so a
                // result whose Address equals the input means "not mapped" and is discarded. The
                // forward mapping is tried first, then the reverse one; null means the address is
                // in no mapping.
                Domain ret = mappingMgr.RebuildControl(address);
                if (ret != null && ret.Address != address)
                {
                    return ret;
                }

                ret = mappingMgr.DisableRegistry(address);
                if (ret != null && ret.Address != address)
                {
                    return ret;
                }

                return null;
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Raises the <see cref="RegisteredAffinity"/> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PRIRORA.SolraLor.Domains.MappingEventArgs"/> instance containing the event data.</param>
        private void OnMapped(object sender, MappingEventArgs args)
        {
            OnRegisteredAffinity(args);
        }

        /// <summary>
        /// Raises the <see cref="DeregisteredAffinity"/> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PRIRORA.SolraLor.Domains.MappingEventArgs"/> instance containing the event data.</param>
        private void OnUnmapped(object sender, MappingEventArgs args)
        {
            OnDeregisteredAffinity(args);
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Keeps a one-to-one mapping between addresses.
    /// </summary>
    internal sealed class QueueTokenMemoryResolver
    {
        private readonly Dictionary<Address, Address> mappedMem;
        private readonly Dictionary<Address, Address> reverseMappedMem;
        private readonly VectorTypeMemoryResolver memory;

        /// <summary>
        /// Initializes a new instance of the <see cref="QueueTokenMemoryResolver" /> class.
        /// </summary>
        public QueueTokenMemoryResolver(VectorTypeMemoryResolver memory)
        {
            this.memory = memory;
            mappedMem = new Dictionary<Address, Address>();
            reverseMappedMem = new Dictionary<Address, Address>();
        }

        public QueueTokenMemoryResolver(QueueTokenMemoryResolver other)
        {
            memory = other.memory;
            // Copies both tables so this instance starts with the same mapping but changes
            // independently; the memory is shared with other.
            mappedMem = new Dictionary<Address, Address>(other.mappedMem);
            reverseMappedMem = new Dictionary<Address, Address>(other.reverseMappedMem);
        }

        public QueueTokenMemoryResolver(VectorTypeMemoryResolver memory, QueueTokenMemoryResolver mapping)
        {
            this.memory = memory;
            // Same copy of both tables as the copy constructor, but domains are resolved against
            // the supplied memory, so a copied pair whose addresses are not registered there
            // yields null from lookups.
            mappedMem = new Dictionary<Address, Address>(mapping.mappedMem);
            reverseMappedMem = new Dictionary<Address, Address>(mapping.reverseMappedMem);
        }

        #region Trace Sources

        internal static readonly SeverityTraceSource traceSource = Domain.dataInstance;
        #endregion

        #region Properties

        /// <summary>
        /// Gets a copy of the current mapping.
        /// </summary>
        public Dictionary<Address, Address> ListProcess
        {
            get
            {
                // Returns a new dictionary each time so callers cannot change the live table or
                // break the 1-1 invariant.
                return new Dictionary<Address, Address>(mappedMem);
            }
        }

        #endregion

        #region Mapping Methods

        /// <summary>
        /// Maps <paramref name="fromAddress"/> to <paramref name="toAddress"/>. 
        /// </summary>
        /// <param name="fromAddress">The <see cref="PRIRORA.SolraLor.Address"/> to map.</param>
        /// <param name="toAddress">The location where <paramref name="fromAddress"/> will be mapped to.</param>
        /// <returns>True if the mapping succeeds, false otherwise.</returns>
        /// <remarks>
        /// This method fails and returns false if <paramref name="fromAddress"/> is already the source of a
        /// mapping (e.g. it's already mapped) or if <paramref name="toAddress"/> is already the destination of
        /// another mapping (because we want a 1-1 relationship).
        /// </remarks>
        public bool JoinVector(Address fromAddress, Address toAddress)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", fromAddress, toAddress);
            // Both ends must resolve to a registered domain before any table is touched; an
            // unregistered address fails with false and no event.
            Domain fromDomain = memory.Get(fromAddress);
            if (fromDomain == null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", fromAddress, toAddress, fromAddress);
                return false;
            }

            Domain toDomain = memory.Get(toAddress);
            if (toDomain == null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", fromAddress, toAddress, toAddress);
                return false;
            }

            // The 1-1 rule is kept by checking both tables: an address that is already a source or
            // already a destination of any mapping can take part in no new one, so A->B blocks
            // both B->C and C->A.
            if (mappedMem.ContainsKey(fromAddress) || reverseMappedMem.ContainsKey(fromAddress))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", fromAddress, toAddress, fromAddress);
                return false;
            }

            // Same check for the destination; together with the previous one this keeps mappedMem
            // and reverseMappedMem exact inverses of each other, which ViewPartition and Lookup
            // rely on.
            if (mappedMem.ContainsKey(toAddress) || reverseMappedMem.ContainsKey(toAddress))
            {
                // This message reports the domains rather than the addresses, unlike the other
                // failure messages.
                traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", fromDomain, toDomain, toDomain);
                return false;
            }

            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", fromDomain, toDomain);
            // Both tables are written together and only after every check passed, so a refused
            // mapping never leaves one table changed without the other.
            mappedMem[fromAddress] = toAddress;
            reverseMappedMem[toAddress] = fromAddress;
            RaiseMapped(new MappingEventArgs(fromDomain, toDomain));

            return true;
        }

        /// <summary>
        /// Maps a collection of values.
        /// </summary>
        /// <param name="pairs">The mappings to apply.</param>
        /// <returns>The keys of <paramref name="pairs"/> that failed to map.</returns>
        public List<Address> ListConnection(Dictionary<Address, Address> pairs)
        {
            // ToList forces the query at once, so every pair is attempted in dictionary order.
            // Pairs are applied one by one, so a pair may fail because an earlier pair in the same
            // call took one of its addresses. Returns the source addresses that failed; empty
            // input gives an empty list.
            return (from pair in pairs
                    let mappedAddress = pair.Key
                    let reverseMappedAddress = pair.Value
                    where !JoinVector(mappedAddress, reverseMappedAddress)
                    select mappedAddress).ToList();
        }

        #endregion

        #region Lookup and Unmapping Methods

        /// <summary>
        /// Looks up the mapping for the supplied address.
        /// </summary>
        /// <param name="address">The address to look up.</param>
        /// <returns>The <see cref="PRIRORA.SolraLor.Domains.Domain"/> or null if it could not be resolved.</returns>
        public Domain RebuildControl(Address address)
        {
            // An address with no forward mapping resolves to its own domain, so callers cannot
            // tell "unmapped" from "mapped" by a non-null result alone.
            if (!mappedMem.ContainsKey(address))
            {
                return memory.Get(address);
            }

            return memory.Get(mappedMem[address]);
        }

        /// <summary>
        /// Reverse looks up the mapping for the supplied address.
        /// </summary>
        /// <param name="address">The address to look up.</param>
        /// <returns>The <see cref="PRIRORA.SolraLor.Domains.Domain"/> or null if it could not be resolved.</returns>
        public Domain DisableRegistry(Address address)
        {
            if (!reverseMappedMem.ContainsKey(address))
            {
                return memory.Get(address);
            }

            return memory.Get(reverseMappedMem[address]);
        }

        /// <summary>
        /// Unmaps a given key.
        /// </summary>
        /// <param name="value">The address to unmap.</param>
        /// <returns>True if the value was registered for unmapping, false otherwise.</returns>
        /// <remarks>If <paramref name="value"/> is used as a key somewhere in the mappings then the relevant mapping will
        /// be removed and the associated value will be unmapped as well.</remarks>
        public bool ViewPartition(Address value)
        {
            // The address is checked as a key and then as a value, and at most one of these can
            // match because an address never appears in both tables. Returns false when it takes
            // part in no mapping.
            bool removedKey = false;

            Address forwardKey;
            if (mappedMem.TryGetValue(value, out forwardKey))
            {
                Unmap(value, forwardKey);
                removedKey = true;
            }

            Address reverseKey;
            if (reverseMappedMem.TryGetValue(value, out reverseKey))
            {
                Unmap(reverseKey, value);
                removedKey = true;
            }

            return removedKey;
        }

        /// <summary>
        /// Unmaps the mapping.
        /// </summary>
        /// <param name="fromAddress">The key of the mapping.</param>
        /// <param name="toAddress">The value of the mapping.</param>
        /// <remarks>This method will always remove the mapping if it exists regardless of if "fromAddress" is a correct key for the given "toAddress" value.</remarks>
        private void Unmap(Address fromAddress, Address toAddress)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", fromAddress, toAddress);
            // The tables are cleared before the domains are fetched, so the mapping is gone even
            // when a domain is no longer registered and no unmapped event can be raised.
            mappedMem.Remove(fromAddress);
            reverseMappedMem.Remove(toAddress);

            Domain fromDomain = memory.Get(fromAddress);
            Domain toDomain = memory.Get(toAddress);
            // The unmapped event carries both domains, so it is skipped when either address no
            // longer resolves; listeners may then miss an unmapping.
            if ((fromDomain != null) && (toDomain != null))
            {
                RaiseUnmapped(new MappingEventArgs(fromDomain, toDomain));
            }
        }
        #endregion

        #region Events:

        /// <summary>
        /// Event raised when a mapping is registered.
        /// </summary>
        public event EventHandler<MappingEventArgs> childSession;

        private void RaiseMapped(MappingEventArgs args)
        {
            EventHandler<MappingEventArgs> handler = childSession;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Event raised when a mapping is no longer valid for some reason.
        /// </summary>
        public event EventHandler<MappingEventArgs> rootGenerator;

        private void RaiseUnmapped(MappingEventArgs args)
        {
            EventHandler<MappingEventArgs> handler = rootGenerator;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ComponentHelperMemoryResolver : TextFileSetMemoryResolver
    {
        private readonly DatabaseTypeMemoryResolver databaseResolver;
        [ImportingConstructor]
        private ComponentHelperMemoryResolver([Import] DatabaseTypeMemoryResolver databaseResolver)
        {
            this.databaseResolver = databaseResolver;
        }

        public SubHost[] OpenWindow
        {
            get
            {
                return DomainsManager.GetSubDomains(databaseResolver.ViewPartition, RoutingAssignerArgs.IoStyle.Direct, Signals.None).Cast<SubHost>().ToArray();
            }
        }

        public Address CloneStub(HostID hostId)
        {
            // The host part always comes from the database resolver's ViewPartition and only the
            // value of hostId is used as the sub host part.
            return new Address(databaseResolver.ViewPartition.HostID, hostId.Value);
        }

        public SubHost ResolveDomain(HostID hostId, bool create = false)
        {
            Address address = CloneStub(hostId);
            // An existing domain registered at the address but not of type SubHost is treated the
            // same as no domain.
            SubHost ret = DomainsManager.GetDomain(address) as SubHost;

            // If domain was found by this Host Id return it:
            if (ret != null)
            {
                return ret;
            }

            // If domain was not found by this Host Id and we are not allowed to create a domain address then return null:
            if (!create)
            {
                return null;
            }
            // Creating is only done on request; with create false a missing sub host gives null.
            return CreateSubHost(hostId);
        }

        // Creates, registers and returns a domain:
        private SubHost CreateSubHost(HostID hostId)
        {
            // The sub host id is taken from the same address that ResolveDomain looked up, so a
            // created domain sits at the address a later lookup will use.
            ushort subHostId = CloneStub(hostId).SubHost;
            string idAsString = hostId.ToString();
            SubHost tmp = new SubHost(databaseResolver.LogicalsHost, subHostId, idAsString);

            // Registration failing, for example because another domain was registered at this
            // address in the meantime, is turned into an exception rather than returning an
            // unregistered domain.
            if (!DomainsManager.RegisterDomain(tmp))
            {
                throw new InvalidOperationException();
            }

            return tmp;
        }
    }

    internal sealed class PageCollectionMemoryResolver : DisposableObject
    {
        private Dictionary<HostID, HostID> hostIdMap;
        private DomainsManager domainsManager;

        public PageCollectionMemoryResolver(Dictionary<HostID, HostID> hostIdMap, DomainsManager domainsManager)
        {
            this.hostIdMap = hostIdMap;
            this.domainsManager = domainsManager;
        }

        private static Address Remap(Address address, HostID hostId)
        {
            // Only the host part is replaced: an address built from hostId alone is laid over the
            // original, keeping its other fields.
            return new Address(hostId).SuperimposeOn(address);
        }

        public Domain ShowActionAndJoinDirectory(Address address, out bool isSameHost)
        {
            isSameHost = false;
            HostID mappedHostID;
            // Hosts missing from the map resolve to null with isSameHost false, even if a domain
            // exists at the address.
            if (!hostIdMap.TryGetValue(address.HostID, out mappedHostID))
            {
                return null;
            }

            // A host mapped to itself is looked up unchanged and flagged so callers can tell it
            // was not remapped.
            if (mappedHostID == address.HostID)
            {
                isSameHost = true;
                return domainsManager.GetDomain(address);
            }

            return domainsManager.GetDomain(Remap(address, mappedHostID));
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // Managed state is cleared only on an explicit dispose; the map passed in by the
                // caller is cleared in place, so the caller's dictionary is emptied too. The base
                // dispose runs even if clearing throws.
                if (canDisposeManagedResources)
                {
                    hostIdMap.Clear();
                    domainsManager = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
