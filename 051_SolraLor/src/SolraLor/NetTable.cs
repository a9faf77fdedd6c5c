using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{

    #region HostID Changing Domain Lookup
    /// <summary>
    /// Looks up <see cref="Domain"/>s in a <see cref="DomainsManager"/> after changing the
    /// <see cref="HostID"/> of the requested <see cref="Address"/> according to a map.
    /// </summary>
    internal sealed class HostIdChangingDomainLookup : DisposableObject
    {
        /// <summary>
        /// The map is shared by reference with the caller and cleared on dispose, so the caller's
        /// dictionary is emptied too.
        /// </summary>
        private Dictionary<HostID, HostID> m_hostIdChanges;
        private DomainsManager m_domainsManager;

        /// <summary>
        /// Initialises an instance of <see cref="HostIdChangingDomainLookup"/>.
        /// </summary>
        /// <param name="hostIdChanges">The HostID change map.</param>
        /// <param name="domainsManager">A <see cref="DomainsManager"/> to query.</param>
        public HostIdChangingDomainLookup(Dictionary<HostID, HostID> hostIdChanges, DomainsManager domainsManager)
        {
            m_hostIdChanges = hostIdChanges;
            m_domainsManager = domainsManager;
        }

        #region AddressChanger Methods

        /// <summary>
        /// Changes the <see cref="HostID"/> of the given <see cref="Address"/>.
        /// </summary>
        /// <param name="address">The address to change.</param>
        /// <param name="hostId">
        /// The <see cref="HostID"/> to use for the changed address.
        /// </param>
        /// <returns>
        /// A new <see cref="Address"/> changed with the given host ID.
        /// </returns>
        private static Address ChangeHostId(Address address, HostID hostId)
        {
            // Only the HostID part comes from the new address; the rest of the original address is
            // kept.
            return new Address(hostId).SuperimposeOn(address);
        }

        /// <summary>
        /// Looks up the <see cref="Domain"/> at the given address, with its <see cref="HostID"/>
        /// changed according to the change map.
        /// </summary>
        /// <param name="address">The address to look up.</param>
        /// <param name="isUnchanged">
        /// <c>true</c> if the change map maps the address's <see cref="HostID"/> to itself.
        /// </param>
        /// <returns>
        /// The resulting <see cref="Domain"/>, or <c>null</c> if the address's <see cref="HostID"/>
        /// is not in the change map.
        /// </returns>
        public Domain Lookup(Address address, out bool isUnchanged)
        {
            isUnchanged = false;

            // A HostID missing from the map yields null rather than the unchanged domain.
            if (!m_hostIdChanges.TryGetValue(address.HostID, out var canChangedTo))
            {
                return null;
            }

            // Identity entries skip building a new address and set isUnchanged so callers can tell
            // them from remapped hits.
            if (canChangedTo == address.HostID)
            {
                isUnchanged = true;
                return m_domainsManager.GetDomain(address);
            }
            return m_domainsManager.GetDomain(ChangeHostId(address, canChangedTo));
        }
        #endregion

        /// <summary>
        /// Clears the change map and releases the <see cref="DomainsManager"/>.
        /// </summary>
        /// <param name="canDisposeManagedResources">Whether managed resources may be disposed.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            // The base dispose runs even if clearing throws.
            try
            {
                if (canDisposeManagedResources)
                {
                    m_hostIdChanges.Clear();
                    // Lookup after dispose throws at the manager call, or at the map if it is
                    // reached first.
                    m_domainsManager = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
    #endregion

    #region Synchronised Affinity Registry
    /// <summary>
    /// Provides a thread-safe wrapper around an affinity registry.
    /// </summary>
    /// <remarks>
    /// Due to the multi-threaded nature of the network, local <see cref="IDomain"/> caches
    /// need to be thread-safe. Since we're already providing thread-safety around those
    /// structures, we might as well provide a thread-safe wrapper around that facet too.
    /// </remarks>
    internal sealed class SynchronisedAffinityRegistry : IRegistersAffinities
    {
        #region Fields

        /// <summary>
        /// The underlying registry being wrapped.
        /// </summary>
        private readonly DatabaseHelperDriveConverter m_registry;

        /// <summary>
        /// The lock on the underlying registry.
        /// </summary>
        private readonly System.Threading.ReaderWriterLockSlim m_lock;

        /// <summary>
        /// Triggered if the underlying registry registers an affinity.
        /// </summary>
        private EventHandler<MappingEventArgs> m_registeredAffinity;

        /// <summary>
        /// Triggered if the underlying registry de-registers an affinity.
        /// </summary>
        private EventHandler<MappingEventArgs> m_deregisteredAffinity;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a new instance of <see cref="SynchronisedAffinityRegistry"/>.
        /// </summary>
        /// <param name="domains">
        /// The <see cref="IContainsDomains"/> to wrap.
        /// </param>
        /// <param name="readerWriterLock">
        /// The <see cref="System.Threading.ReaderWriterLockSlim"/> to use.
        /// </param>
        public SynchronisedAffinityRegistry(IContainsDomains domains, System.Threading.ReaderWriterLockSlim readerWriterLock)
            : this(new DatabaseHelperDriveConverter(domains), readerWriterLock)
        {
        }

        /// <summary>
        /// Initialises a new instance of <see cref="SynchronisedAffinityRegistry"/>, sharing
        /// data structures with the given <paramref name="shared"/>.
        /// </summary>
        /// <param name="domains">
        /// The <see cref="IContainsDomains"/> to wrap.
        /// </param>
        /// <param name="readerWriterLock">
        /// The <see cref="System.Threading.ReaderWriterLockSlim"/> to use.
        /// </param>
        /// <param name="shared">
        /// The <see cref="SynchronisedAffinityRegistry"/> to share data structures with.
        /// </param>
        public SynchronisedAffinityRegistry(
            IContainsDomains domains,
            System.Threading.ReaderWriterLockSlim readerWriterLock,
            SynchronisedAffinityRegistry shared)
            : this(new DatabaseHelperDriveConverter(domains, shared.m_registry), readerWriterLock)
        {
        }

        /// <summary>
        /// Initialises a new instance of <see cref="SynchronisedAffinityRegistry"/>.
        /// </summary>
        /// <param name="registry">
        /// The registry to wrap.
        /// </param>
        /// <param name="readerWriterLock">
        /// The <see cref="System.Threading.ReaderWriterLockSlim"/> to use.
        /// </param>
        private SynchronisedAffinityRegistry(
            DatabaseHelperDriveConverter registry,
            System.Threading.ReaderWriterLockSlim readerWriterLock)
        {
            // No lock, constructor only run once.
            m_lock = readerWriterLock;
            // The lock is supplied by the caller so it can be shared with other structures that
            // guard the same domains.
            m_registry = registry;

            // Subscribing to the registry's own events lets this wrapper re-raise them with itself
            // as sender; the handlers are never removed, so the registry keeps this wrapper alive.
            m_registry.activeNames += HandleRegisteredAffinity;
            m_registry.colorEnabled += HandleDeregisteredAffinity;
        }
        #endregion

        #region IAffinityManager Methods

        /// <summary>
        /// Registers the given <paramref name="target"/> to the <paramref name="subject"/>
        /// via the underlying registry.
        /// </summary>
        /// <param name="subject">The <see cref="Address"/> to alias.</param>
        /// <param name="target">The <see cref="Address"/> to alias to.</param>
        /// <returns>
        /// <c>true</c> if the given <paramref name="subject"/> is successfully aliased.
        /// <c>false</c> if the given <paramref name="subject"/> is not
        /// registered to the <paramref name="target"/>.
        /// </returns>
        bool IRegistersAffinities.Register(Address subject, Address target)
        {
            // A write lock is taken because registration changes the registry; the Unlocked
            // variant is for callers already holding this lock.
            m_lock.EnterWriteLock();
            try
            {
                return RegisterUnlocked(subject, target);
            }
            finally
            {
                m_lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Registers the given <paramref name="target"/> to the <paramref name="subject"/>.
        /// </summary>
        /// <param name="subject">The <see cref="Address"/> to alias.</param>
        /// <param name="target">The <see cref="Address"/> to alias to.</param>
        /// <returns>
        /// <c>true</c> if the given <paramref name="subject"/> is successfully aliased.
        /// <c>false</c> if the given <paramref name="subject"/> is not
        /// registered to the <paramref name="target"/>.
        /// </returns>
        internal bool RegisterUnlocked(Address subject, Address target)
        {
            // Must only be called while holding the write lock; it takes none itself.
            return m_registry.DisposeStream(subject, target);
        }

        /// <summary>
        /// De-registers any aliasing with the <paramref name="subject"/> using the underlying
        /// registry.
        /// </summary>
        /// <param name="subject">The <see cref="Address"/> to de-register from.</param>
        /// <returns>
        /// <c>true</c> if the given <paramref name="subject"/> was already aliased.
        /// <c>false</c> otherwise.
        /// </returns>
        bool IRegistersAffinities.Deregister(Address subject)
        {
            // Deregistering changes the registry, so it needs the same exclusive lock as
            // registration.
            m_lock.EnterWriteLock();
            try
            {
                return DeregisterUnlocked(subject);
            }
            finally
            {
                m_lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// De-registers any aliasing with the <paramref name="subject"/>.
        /// </summary>
        /// <param name="subject">The <see cref="Address"/> to de-register from.</param>
        /// <returns>
        /// <c>true</c> if the given <paramref name="subject"/> was already aliased.
        /// <c>false</c> otherwise.
        /// </returns>
        internal bool DeregisterUnlocked(Address subject)
        {
            // Must only be called while holding the write lock.
            return m_registry.UpdateStub(subject);
        }

        /// <summary>
        /// Returns the <see cref="Domain"/> the <paramref name="address"/> is aliased to,
        /// using the underlying registry.
        /// </summary>
        /// <param name="address">The address to lookup.</param>
        /// <returns>
        /// The <see cref="Domain"/> found through aliasing, or <c>null</c> if there is none.
        /// </returns>
        public Domain Lookup(Address address)
        {
            m_lock.EnterReadLock();
            try
            {
                // A result whose address equals the query is not an alias, so the search falls
                // through to the second lookup.
                var result = m_registry.DeployCommand(address);
                if (result != null && result.Address != address)
                {
                    return result;
                }

                // Tried only when the first lookup found no alias distinct from the address
                // itself.
                result = m_registry.ReplacePage(address);
                if (result != null && result.Address != address)
                {
                    return result;
                }

                // Null means neither lookup produced a domain at a different address.
                return null;
            }
            finally
            {
                m_lock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns a dictionary of all registered address pairs.
        /// </summary>
        /// <returns>
        /// A dictionary of aliases.
        /// </returns>
        public Dictionary<Address, Address> GetRegisteredPairs()
        {
            // Read under the read lock so registration cannot change the registry meanwhile.
            m_lock.EnterReadLock();
            try
            {
                return m_registry.InsertEmulator();
            }
            finally
            {
                m_lock.ExitReadLock();
            }
        }

        /// <summary>
        /// Occurs when a an <see cref="Address"/> is registered to another.
        /// The subject <see cref="Address"/> is what will be aliased, and the object
        /// <see cref="Address"/> is what's being aliased to.
        /// </summary>
        public event EventHandler<MappingEventArgs> RegisteredAffinity
        {
            // Same lock-free compare-and-swap subscription pattern as the HostsManager event.
            add
            {
                EventHandler<MappingEventArgs> inNewArray;
                var threadSafeEnsemble = m_registeredAffinity;
                do
                {
                    inNewArray = threadSafeEnsemble;
                    var subscribers = (EventHandler<MappingEventArgs>) Delegate.Combine(inNewArray, value);
                    threadSafeEnsemble = Interlocked.CompareExchange(ref m_registeredAffinity, subscribers, inNewArray);
                } while (!ReferenceEquals(threadSafeEnsemble, inNewArray));
            }

            remove
            {
                EventHandler<MappingEventArgs> notInNewArray;
                var raiseSafe = m_registeredAffinity;
                do
                {
                    notInNewArray = raiseSafe;
                    var subscribers = (EventHandler<MappingEventArgs>) Delegate.Remove(notInNewArray, value);
                    raiseSafe = Interlocked.CompareExchange(ref m_registeredAffinity, subscribers, notInNewArray);
                } while (!ReferenceEquals(raiseSafe, notInNewArray));
            }
        }

        /// <summary>
        /// Raises the <see cref="RegisteredAffinity"/> event if there are subscribers.
        /// </summary>
        /// <param name="args">
        /// The <see cref="MappingEventArgs"/> associated with the event.
        /// </param>
        private void OnRegisteredAffinity(MappingEventArgs args)
        {
            // Handlers run on whichever thread made the registry raise its event, possibly while
            // that thread holds the write lock, so they must not take the lock again.
            m_registeredAffinity?.Invoke(this, args);
        }

        /// <summary>
        /// Occurs when an <see cref="Address"/> aliasing is de-registered.
        /// The subject <see cref="Address"/> is what will no longer be aliased.
        /// </summary>
        public event EventHandler<MappingEventArgs> DeregisteredAffinity
        {
            add
            {
                EventHandler<MappingEventArgs> inNewArray;
                var threadSafeEnsemble = m_deregisteredAffinity;
                do
                {
                    inNewArray = threadSafeEnsemble;
                    var subscribers = (EventHandler<MappingEventArgs>)Delegate.Combine(inNewArray, value);
                    threadSafeEnsemble = Interlocked.CompareExchange(ref m_deregisteredAffinity, subscribers, inNewArray);
                } while (!ReferenceEquals(threadSafeEnsemble, inNewArray));
            }

            remove
            {
                EventHandler<MappingEventArgs> notInNewArray;
                var raiseSafe = this.m_deregisteredAffinity;
                do
                {
                    notInNewArray = raiseSafe;
                    var subscribers = (EventHandler<MappingEventArgs>)Delegate.Remove(notInNewArray, value);
                    raiseSafe = Interlocked.CompareExchange(ref this.m_deregisteredAffinity, subscribers, notInNewArray);
                } while (!ReferenceEquals(raiseSafe, notInNewArray));
            }
        }

        /// <summary>
        /// Raises the <see cref="DeregisteredAffinity"/> event if there are subscribers.
        /// </summary>
        /// <param name="args">
        /// The <see cref="MappingEventArgs"/> associated with the event.
        /// </param>
        private void OnDeregisteredAffinity(MappingEventArgs args)
        {
            // The same threading rule as OnRegisteredAffinity applies.
            m_deregisteredAffinity?.Invoke(this, args);
        }
        #endregion

        private void HandleRegisteredAffinity(object sender, MappingEventArgs args)
        {
            OnRegisteredAffinity(args);
        }

        private void HandleDeregisteredAffinity(object sender, MappingEventArgs args)
        {
            OnDeregisteredAffinity(args);
        }
    }
    #endregion
}
