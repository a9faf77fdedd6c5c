/*
 * Keeps pairs of associated domains in a two-way mapping guarded by a caller-supplied
 * reader/writer lock. The interface Register and Deregister methods take the write lock, and the
 * internal ChangeVector and DeleteStub do the same work without it. Lookup returns the partner of
 * an address from either side of a pair. The inner store's mapped and unmapped events are raised
 * again as this object's own events, synchronously and during the call that changed the mapping.
 */
using System;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Lookup of <see cref="Domain"/> affinities with read/write access locking.
    /// </summary>
    internal sealed class ContextLayoutActivityQueue : IRegistersAffinities
    {
        private readonly StreamSiteActivityQueue _baseLookup;
        private readonly ReaderWriterLockSlim _lockSlim;

        public ContextLayoutActivityQueue(IContainsDomains registeredDomains, ReaderWriterLockSlim lockSlim)
            : this(new StreamSiteActivityQueue(registeredDomains), lockSlim)
        {
        }

        public ContextLayoutActivityQueue(
            IContainsDomains registeredDomains, ReaderWriterLockSlim lockSlim, ContextLayoutActivityQueue other)
            : this(new StreamSiteActivityQueue(registeredDomains, other._baseLookup), lockSlim)
        {
        }

        private ContextLayoutActivityQueue(StreamSiteActivityQueue baseLookup, ReaderWriterLockSlim lockSlim)
        {
            _lockSlim = lockSlim;

            _baseLookup = baseLookup;
            _baseLookup.nodeLength += OnMapped;
            _baseLookup.nextReason += OnUnmapped;
        }

        bool IRegistersAffinities.Register(Address first, Address second)
        {
            _lockSlim.EnterWriteLock();
            try
            {
                // Returns false if either address is not registered or either already belongs to a
                // pair, so each address is in at most one pair.
                return ChangeVector(first, second);
            }
            finally
            {
                _lockSlim.ExitWriteLock();
            }
        }

        internal bool ChangeVector(Address first, Address second)
        {
            return _baseLookup.DeleteStub(first, second);
        }

        bool IRegistersAffinities.Deregister(Address address)
        {
            _lockSlim.EnterWriteLock();
            try
            {
                // Removes the pair containing the address, whether it was registered as first or
                // second.
                return DeleteStub(address);
            }
            finally
            {
                _lockSlim.ExitWriteLock();
            }
        }

        internal bool DeleteStub(Address address)
        {
            return _baseLookup.ClearStore(address);
        }

        /// <summary>
        /// Fetch the registered <see cref="Domain"/> by <see cref="Address"/>.
        /// </summary>
        /// <param name="address">The internet <see cref="Address"/> of the <see cref="Domain"/>.</param>
        /// <returns>The registered <see cref="Domain"/>.</returns>
        public Domain Lookup(Address address)
        {
            _lockSlim.EnterReadLock();
            try
            {
                Domain domain = _baseLookup.IncreasePlugin(address);
                // The forward lookup falls back to the queried address's own domain, which is why
                // matching addresses are skipped. With A paired to B, Lookup(A) returns B here,
                // while Lookup(B) gets B back and falls through to the reverse lookup.
                if (domain != null && domain.Address != address)
                {
                    return domain;
                }
                domain = _baseLookup.ClearView(address);
                if (domain != null && domain.Address != address)
                {
                    return domain;
                }
                // Neither direction gave a different domain, so the address is not in any pair.
                return null;
            }
            finally
            {
                _lockSlim.ExitReadLock();
            }
        }

        /// <summary>
        /// Get the <see cref="Address"/>es of all <see cref="Domain"/>s with established mappings.
        /// </summary>
        public System.Collections.Generic.Dictionary<Address, Address> GetRegisteredPairs()
        {
            // Takes the read lock, so this call cannot overlap with a Register or Deregister running
            // on another thread.
            _lockSlim.EnterReadLock();
            try
            {
                // The copy is keyed by first addresses, with each pair's second address as its
                // value.
                return _baseLookup.CloneView();
            }
            finally
            {
                _lockSlim.ExitReadLock();
            }
        }

        /// <summary>
        /// Indicates a <see cref="Domain"/> mapping registration.
        /// </summary>
        public event EventHandler<MappingEventArgs> RegisteredAffinity;

        private void OnRegisteredAffinity(MappingEventArgs eventArgs)
        {
            // The sender is this object, not the inner store.
            RegisteredAffinity?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Indicates a <see cref="Domain"/> mapping deregistration.
        /// </summary>
        public event EventHandler<MappingEventArgs> DeregisteredAffinity;

        private void OnDeregisteredAffinity(MappingEventArgs eventArgs)
        {
            DeregisteredAffinity?.Invoke(this, eventArgs);
        }

        private void OnMapped(object sender, MappingEventArgs eventArgs)
        {
            OnRegisteredAffinity(eventArgs);
        }

        private void OnUnmapped(object sender, MappingEventArgs eventArgs)
        {
            OnDeregisteredAffinity(eventArgs);
        }
    }
}
