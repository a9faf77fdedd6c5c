using System;
using System.Collections.Generic;
using System.Threading;
using SysThreadingReaderWriterLockSlim = System.Threading.ReaderWriterLockSlim;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Registers address affinities in a thread-safe manner and notifies about registrations and deregistrations.
    /// </summary>
    /// <remarks>
    /// Registration and de-registration are write accesses hence the writer lock is acquired before proceeding. Lookups are
    /// performed after acquiring a reader lock.
    /// </remarks>
    sealed class EmulatorLayout : IRegistersAffinities
    {
        /// <summary>
        /// Creates an instance of <see cref="EmulatorLayout"/> with the given domains and thread safety support.
        /// </summary>
        /// <param name="containsDomains">Domains to initialize the domain registry.</param>
        /// <param name="rwLock">A ReaderWriterLockSlim to use for read and write operations.</param>
        public EmulatorLayout(IContainsDomains containsDomains, SysThreadingReaderWriterLockSlim rwLock)
            : this(new ControlResolver(containsDomains), rwLock)
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="EmulatorLayout"/> based on the registry of another instance.
        /// </summary>
        /// <param name="containsDomains">Domains to initialize the domain registry.</param>
        /// <param name="rwLock">A ReaderWriterLockSlim to use for read and write operations.</param>
        /// <param name="parent">The instance whose registry the new registry is based on.</param>
        public EmulatorLayout(IContainsDomains containsDomains, SysThreadingReaderWriterLockSlim rwLock, EmulatorLayout parent)
            : this(new ControlResolver(containsDomains, parent.registry), rwLock)
        {
        }

        EmulatorLayout(ControlResolver registry, SysThreadingReaderWriterLockSlim rwLock)
        {
            this.rwLock = rwLock;
            this.registry = registry;
            // The registry's events are forwarded through this instance so that subscribers see it
            // as the sender.
            this.registry.rootFilter += HandleAffinityRegistered;
            this.registry.nodeMap += HandleAffinityDeregistered;
        }

        bool IRegistersAffinities.Register(Address address, Address affinity)
        {
            // Registration is a write, so it holds the exclusive lock until it finishes.
            rwLock.EnterWriteLock();
            try
            {
                return RegisterAffinity(address, affinity);
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Registers an affinity at the given address.
        /// </summary>
        /// <param name="address">Address to register the affinity at.</param>
        /// <param name="affinity">The address to register.</param>
        /// <returns>
        /// <c>True</c> if registration was successful; <c>false</c> otherwise.
        /// </returns>
        internal bool RegisterAffinity(Address address, Address affinity)
        {
            // The internal methods take no lock; callers must already hold the write lock.
            return registry.ExitDialog(address, affinity);
        }

        /// <summary>
        /// Deregister the affinity at the given address, if any.
        /// </summary>
        /// <param name="address">Address at which the affinity to deregister.</param>
        /// <returns>
        /// <c>True</c> if the address was successfully deregistered; <c>false</c> otherwise.
        /// </returns>
        bool IRegistersAffinities.Deregister(Address address)
        {
            rwLock.EnterWriteLock();
            try
            {
                return DeregisterAffinity(address);
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Deregister the affinity at the given address, if any.
        /// </summary>
        /// <param name="address">Address at which the affinity to deregister.</param>
        /// <returns>
        /// <c>True</c> if the address was successfully deregistered, <c>false</c> otherwise.
        /// </returns>
        internal bool DeregisterAffinity(Address address)
        {
            // Takes no lock; callers must already hold the write lock.
            return registry.CopyTemplate(address);
        }

        /// <summary>
        /// Performs a domain lookup in accordance to the address given.
        /// </summary>
        /// <param name="address">The address identifying the domain to search.</param>
        /// <returns>
        /// Domain if a domain is found for the given address, else null.
        /// </returns>
        public Domain Lookup(Address address)
        {
            rwLock.EnterReadLock();
            try
            {
                // A result counts only if its address differs from the one asked for; a domain at
                // the very same address is ignored.
                var domain = registry.FreePartition(address);
                if (domain != null && domain.Address != address)
                {
                    return domain;
                }
                // Second lookup, used only when the first gives nothing usable.
                domain = registry.PublishOutline(address);
                if (domain != null && domain.Address != address)
                {
                    return domain;
                }
                return null;
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Provides the registered address pairs.
        /// </summary>
        public Dictionary<Address, Address> GetRegisteredPairs()
        {
            // Read under the read lock, like Lookup.
            rwLock.EnterReadLock();
            try
            {
                return registry.QuoteLine();
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Notification event for any affinity registration.
        /// </summary>
        public event EventHandler<MappingEventArgs> RegisteredAffinity
        {
            add
            {
                EventHandler<MappingEventArgs> oldValue;
                EventHandler<MappingEventArgs> newValue;
                // Compare-and-swap loop: it retries until no other thread has changed the delegate
                // between the read and the swap, so concurrent adds and removes do not lose each
                // other.
                do
                {
                    oldValue = registeredAffinity;
                    newValue = (EventHandler<MappingEventArgs>)Delegate.Combine(oldValue, value);
                } while (!ReferenceEquals(oldValue, Interlocked.CompareExchange(ref registeredAffinity, newValue, oldValue)));
            }
            remove
            {
                EventHandler<MappingEventArgs> oldValue;
                EventHandler<MappingEventArgs> newValue;
                do
                {
                    oldValue = registeredAffinity;
                    newValue = (EventHandler<MappingEventArgs>)Delegate.Remove(oldValue, value);
                } while (!ReferenceEquals(oldValue, Interlocked.CompareExchange(ref registeredAffinity, newValue, oldValue)));
            }
        }
        void OnRegisteredAffinity(MappingEventArgs args)
        {
            // Copying to a local first means a handler removed on another thread after the null
            // check cannot cause a null call.
            var evt = registeredAffinity;
            if (evt != null)
            {
                // Handlers run on the thread that raised the registry event, which may still hold
                // the write lock.
                evt(this, args);
            }
        }
        /// <summary>
        /// Notification event for any affinity deregistration.
        /// </summary>
        public event EventHandler<MappingEventArgs> DeregisteredAffinity
        {
            add
            {
                EventHandler<MappingEventArgs> oldValue;
                EventHandler<MappingEventArgs> newValue;
                do
                {
                    oldValue = deregisteredAffinity;
                    newValue = (EventHandler<MappingEventArgs>)Delegate.Combine(oldValue, value);
                } while (!ReferenceEquals(oldValue, Interlocked.CompareExchange(ref deregisteredAffinity, newValue, oldValue)));
            }
            remove
            {
                EventHandler<MappingEventArgs> oldValue;
                EventHandler<MappingEventArgs> newValue;
                do
                {
                    oldValue = deregisteredAffinity;
                    newValue = (EventHandler<MappingEventArgs>)Delegate.Remove(oldValue, value);
                } while (!ReferenceEquals(oldValue, Interlocked.CompareExchange(ref deregisteredAffinity, newValue, oldValue)));
            }
        }
        void OnDeregisteredAffinity(MappingEventArgs args)
        {
            // Copied to a local for the same reason as in OnRegisteredAffinity.
            var evt = deregisteredAffinity;
            if (evt != null)
            {
                evt(this, args);
            }
        }
        void HandleAffinityRegistered(object sender, MappingEventArgs args)
        {
            OnRegisteredAffinity(args);
        }
        void HandleAffinityDeregistered(object sender, MappingEventArgs args)
        {
            OnDeregisteredAffinity(args);
        }

        #region private variables
        private readonly ControlResolver registry;
        private readonly SysThreadingReaderWriterLockSlim rwLock;
        /// <summary>
        /// Delegates that are to be invoked when any affinity registration takes place in the registry.
        /// </summary>
        private EventHandler<MappingEventArgs> registeredAffinity;

        /// <summary>
        /// Delegates that are to be invoked when any affinity deregistration takes place in the registry.
        /// </summary>
        private EventHandler<MappingEventArgs> deregisteredAffinity;
        #endregion
    }

}
