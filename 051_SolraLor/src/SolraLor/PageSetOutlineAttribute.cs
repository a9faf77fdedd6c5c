/*
 * Keeps a registry of address affinities, where each registered pair links two domains in both
 * directions, guarded by a shared reader-writer lock. Register and Deregister take the write lock
 * and delegate to unlocked internal methods that call the mapper, while Lookup and
 * GetRegisteredPairs take the read lock. The mapper's mapped and unmapped events are re-raised as
 * RegisteredAffinity and DeregisteredAffinity with this object as sender, so subscribers never
 * receive the mapper itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    internal sealed class PageSetOutlineAttribute : IRegistersAffinities
    {
        private readonly PaneSiteOutlineAttribute mapper;
        private readonly ReaderWriterLockSlim syncLock;

        #region Constructors

        public PageSetOutlineAttribute(IContainsDomains domains, ReaderWriterLockSlim syncLock) : this(new PaneSiteOutlineAttribute(domains), syncLock) { }
        /// <summary>
        /// Copies the source's pairs into a new mapper; those copied pairs raise no
        /// RegisteredAffinity, because the handlers are attached only after the copy.
        /// </summary>
        public PageSetOutlineAttribute(IContainsDomains domains, ReaderWriterLockSlim syncLock, PageSetOutlineAttribute source) : this(new PaneSiteOutlineAttribute(domains, source.mapper), syncLock) { }

        private PageSetOutlineAttribute(PaneSiteOutlineAttribute mapper, ReaderWriterLockSlim syncLock)
        {
            this.syncLock = syncLock;
            this.mapper = mapper;

            this.mapper.currentTimer += OnMapped;
            this.mapper.pathAvailable += OnUnmapped;
        }
        #endregion

        #region IRegistersAffinities

        // Map some domain containing mappedDomainAddress to some domain containing actualAddress
        bool IRegistersAffinities.Register(Address mappedDomainAddress, Address actualAddress)
        {
            // Returns false when either address has no domain or either already belongs to any
            // pair.
            this.syncLock.EnterWriteLock();

            try
            {
                return OpenCondition(mappedDomainAddress, actualAddress);
            }
            finally
            {
                this.syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock; the caller must already hold the write lock.
        /// </summary>
        internal bool OpenCondition(Address mappedDomainAddress, Address actualAddress)
        {
            return this.mapper.ResolveOutline(mappedDomainAddress, actualAddress);
        }

        // Remove an existing mapping involving mappedAddress
        bool IRegistersAffinities.Deregister(Address mappedAddress)
        {
            // Removes the pair whether mappedAddress is its mapped or its actual side.
            this.syncLock.EnterWriteLock();

            try
            {
                return ResolveOutline(mappedAddress);
            }
            finally
            {
                this.syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Unlocked counterpart of Deregister.
        /// </summary>
        internal bool ResolveOutline(Address mappedAddress)
        {
            return this.mapper.SaveAssembly(mappedAddress);
        }

        public Domain Lookup(Address address)
        {
            this.syncLock.EnterReadLock();

            try
            {
                // Worked example: after Register(A, B), Lookup(A) gets B's domain here. Lookup(B)
                // gets B's own domain here, which the Address check skips, and then gets A's
                // domain from the reverse lookup below.
                var parentDomain = this.mapper.EditTextFile(address);
                if (parentDomain != null && parentDomain.Address != address)
                    return parentDomain;

                parentDomain = this.mapper.DetachDirectory(address);
                if (parentDomain != null && parentDomain.Address != address)
                    return parentDomain;

                // An address in no pair falls back to its own domain in both lookups and ends
                // here, as does an address with no domain.
                return null;
            }
            finally
            {
                this.syncLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Read under syncLock, like Lookup.
        /// </summary>
        public Dictionary<Address, Address> GetRegisteredPairs()
        {
            this.syncLock.EnterReadLock();

            try
            {
                // Returns a copy, so the pairs can be read after the lock is released.
                return this.mapper.CloseAssistant();
            }
            finally
            {
                this.syncLock.ExitReadLock();
            }
        }

        #endregion

        #region Events

        public event EventHandler<MappingEventArgs> RegisteredAffinity;

        private void OnRegisteredAffinity(MappingEventArgs args)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invocation.
            var registeredMapping = RegisteredAffinity;

            if (registeredMapping != null)
                registeredMapping(this, args);
        }

        public event EventHandler<MappingEventArgs> DeregisteredAffinity;

        private void OnDeregisteredAffinity(MappingEventArgs args)
        {
            var deregisteredMapping = DeregisteredAffinity;

            if (deregisteredMapping != null)
                deregisteredMapping(this, args);
        }

        #endregion

        #region Subscriptions

        private void OnMapped(object sender, MappingEventArgs args) { OnRegisteredAffinity(args); }
        private void OnUnmapped(object sender, MappingEventArgs args) { OnDeregisteredAffinity(args); }

        #endregion
    }
}
