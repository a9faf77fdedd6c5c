/*
 * Exposes an AddressMappingTable as an affinity registry guarded by a ReaderWriterLockSlim that
 * the caller supplies and may share. Register and Deregister through the interface take the write
 * lock. The Core variants take no lock, so callers that already hold it can use them. Lookup finds
 * an address's partner in either direction under the read lock. The table's Mapped and Unmapped
 * events are raised again as RegisteredAffinity and DeregisteredAffinity, so those handlers run
 * while the write lock is held.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    ///<summary>
    /// A class for registering affinities between network addresses
    ///</summary>
    internal sealed class AffinityRegistry : IRegistersAffinities
    {
        private readonly AddressMappingTable mappings;
        private readonly ReaderWriterLockSlim syncLock;

        public AffinityRegistry(IContainsDomains domains, ReaderWriterLockSlim syncLock)
            : this(new AddressMappingTable(domains), syncLock)
        { }

        /// <summary>
        /// Starts from a copy of another registry's pairs over the given domains; the other
        /// registry's event subscribers are not carried over.
        /// </summary>
        public AffinityRegistry(IContainsDomains domains, ReaderWriterLockSlim syncLock, AffinityRegistry other)
            : this(new AddressMappingTable(domains, other.mappings), syncLock)
        { }

        private AffinityRegistry(AddressMappingTable mappings, ReaderWriterLockSlim syncLock)
        {
            this.syncLock = syncLock;
            this.mappings = mappings;
            // These subscriptions are the only route from table changes to the registry's own
            // events.
            this.mappings.Mapped += OnMapped;
            this.mappings.Unmapped += OnUnmapped;
        }

        bool IRegistersAffinities.Register(Address address, Address target)
        {
            syncLock.EnterWriteLock();
            try
            {
                return RegisterCore(address, target);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock, so the caller must already hold the write lock.
        /// </summary>
        internal bool RegisterCore(Address address, Address target)
        {
            return mappings.Map(address, target);
        }

        bool IRegistersAffinities.Deregister(Address address)
        {
            syncLock.EnterWriteLock();
            try
            {
                return DeregisterCore(address);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        internal bool DeregisterCore(Address address)
        {
            return mappings.Unmap(address);
        }

        /// <summary>
        /// Tries the forward side, then the reverse side, and skips any result whose address is the
        /// query itself, because the table falls back to the queried address's own domain. With
        /// A→B, Lookup(A) gives B's domain. Lookup(B) first gets B's own domain, rejects it, then
        /// gets A's domain. An address without a pair gives null.
        /// </summary>
        public Domain Lookup(Address address)
        {
            syncLock.EnterReadLock();
            try
            {
                var domain = mappings.GetMappedDomain(address);
                if (domain != null && domain.Address != address)
                {
                    return domain;
                }

                domain = mappings.GetReverseMappedDomain(address);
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
        /// Returns a copied dictionary, so callers may keep it after the lock is released.
        /// </summary>
        public Dictionary<Address, Address> GetRegisteredPairs()
        {
            // Like the other lookups, this copy is made under the read lock.
            syncLock.EnterReadLock();
            try
            {
                return mappings.GetPairs();
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        public event EventHandler<MappingEventArgs> RegisteredAffinity;
        private void OnRegisteredAffinity(MappingEventArgs e)
        {
            var dispatch = RegisteredAffinity;
            dispatch?.Invoke(this, e);
        }

        public event EventHandler<MappingEventArgs> DeregisteredAffinity;
        private void OnDeregisteredAffinity(MappingEventArgs e)
        {
            var dispatch = DeregisteredAffinity;
            dispatch?.Invoke(this, e);
        }

        private void OnMapped(object sender, MappingEventArgs e)
        {
            OnRegisteredAffinity(e);
        }

        private void OnUnmapped(object sender, MappingEventArgs e)
        {
            OnDeregisteredAffinity(e);
        }
    }
}
