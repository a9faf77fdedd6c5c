using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// A thread-safe class for tracking affinities.
    /// </summary>
    internal sealed class DeviceStreamConditionInfo : IRegistersAffinities
    {
        /// <summary>
        /// Each instance owns its own table; the copying constructor copies the source table's
        /// maps, so later changes to either one do not reach the other.
        /// </summary>
        private readonly DeviceHelperConditionInfo table;                // A copy of the dictionary that conforms to the affinity registration rules.
        /// <summary>
        /// The lock is passed in, so several instances may share it; all mutation goes through the
        /// write lock.
        /// </summary>
        private readonly ReaderWriterLockSlim tableLock;             // Guards reads and writes of the affinity table.

        private EventHandler<MappingEventArgs> registeredAffinity;
        private EventHandler<MappingEventArgs> deregisteredAffinity;

        public DeviceStreamConditionInfo(NodeStreamConditionInfo domains, ReaderWriterLockSlim tableLock)
            : this(new DeviceHelperConditionInfo(domains), tableLock)
        {
        }

        /// <summary>
        /// Starts with the affinities of source, but resolves domains against the given collection.
        /// </summary>
        public DeviceStreamConditionInfo(NodeStreamConditionInfo domains, ReaderWriterLockSlim tableLock, DeviceStreamConditionInfo source)
            : this(new DeviceHelperConditionInfo(domains, source.table), tableLock)
        {
        }

        private DeviceStreamConditionInfo(DeviceHelperConditionInfo table, ReaderWriterLockSlim tableLock)
        {
            this.tableLock = tableLock;

            this.table = table;
            // Table events are forwarded to this class's events, so subscribers never attach to
            // the table itself.
            this.table.windowHeader += OnTableMapped;
            this.table.childContainer += OnTableUnmapped;
        }

        #region IRegistersAffinitiesImpl

        bool IRegistersAffinities.Register(Address source, Address target)
        {
            tableLock.EnterWriteLock();
            try
            {
                // Runs under the write lock, so a register and a deregister never interleave on
                // the two maps.
                return NavigateLine(source, target);
            }
            finally
            {
                tableLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Adds an affinity mapping between the two given addresses. This call can affect the return result of
        /// <see cref="Lookup"/>.
        ///
        /// This is inherently a mutable operation.
        ///
        /// <remarks>No locks are taken here; the caller is expected to hold the write lock.</remarks>
        /// </summary>
        internal bool NavigateLine(Address source, Address target)
        {
            // Returns false without any change when either address is unregistered or already
            // takes part in a mapping.
            return table.CheckSelection(source, target);
        }

        bool IRegistersAffinities.Deregister(Address address)
        {
            tableLock.EnterWriteLock();
            try
            {
                return CheckSelection(address);
            }
            finally
            {
                tableLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Removes an affinity mapping based on either the originating address or the translated one.
        /// This is an inherently mutable action.
        /// </summary>
        internal bool CheckSelection(Address address)
        {
            // Works from either side: the address may be a source or a target, and both directions
            // are removed.
            return table.GenerateContext(address);
        }

        /// <summary>
        /// Attempts to lookup a domain based on the <paramref name="address"/> given; this
        /// looks up the domain and its translation, if any, and returns it if it is a different
        /// domain than the one given.
        /// </summary>
        /// <remarks>Takes a read lock; reentrant.</remarks>
        public Domain Lookup(Address address)
        {
            tableLock.EnterReadLock();
            try
            {
                Domain found = table.AddMenu(address);
                // A result that resolves back to the same address counts as no translation, so it
                // is skipped.
                if (found != null && found.Address != address)
                    return found;

                // Tries the reverse direction only if the forward lookup gave no different domain.
                found = table.CloseAspect(address);
                if (found != null && found.Address != address)
                    return found;

                // Null means there is no translation in either direction.
                return null;
            }
            finally
            {
                tableLock.ExitReadLock();
            }
        }

        public event EventHandler<MappingEventArgs> RegisteredAffinity
        {
            add
            {
                EventHandler<MappingEventArgs> snapshot, before;

                // Lock-free add: it retries until no concurrent add or remove has replaced the
                // chain between the read and the swap.
                snapshot = registeredAffinity;  // Snapshot the event chain, because we want to handle a lost race
                do
                {
                    before = snapshot;    //     from two concurrent add / removes during the CompareExchange.
                    EventHandler<MappingEventArgs> updated = (EventHandler<MappingEventArgs>)Delegate.Combine(before, value);

                    snapshot = Interlocked.CompareExchange(ref registeredAffinity, updated, before);
                } while (snapshot != before);
            }
            remove
            {
                EventHandler<MappingEventArgs> snapshot, before;

                snapshot = registeredAffinity;     // See above for an explanation on the snapshot.
                do
                {
                    before = snapshot;
                    EventHandler<MappingEventArgs> updated = (EventHandler<MappingEventArgs>)Delegate.Remove(before, value);

                    snapshot = Interlocked.CompareExchange(ref registeredAffinity, updated, before);
                } while (snapshot != before);
            }
        }

        private void OnRegisteredAffinity(MappingEventArgs args)
        {
            // Takes a local copy, so a concurrent unsubscribe cannot null the field between the
            // check and the call.
            EventHandler<MappingEventArgs> eventCopy = registeredAffinity;
            if (eventCopy != null)
            {
                // Handlers run inside Register's write lock, so a handler that calls Register or
                // Deregister on this instance will fail on the non-recursive default lock.
                eventCopy(this, args);
            }
        }

        public event EventHandler<MappingEventArgs> DeregisteredAffinity
        {
            add
            {
                EventHandler<MappingEventArgs> snapshot, before;

                // Same lock-free compare-and-swap loop as RegisteredAffinity.
                snapshot = deregisteredAffinity;  // Snapshot the event chain, because we want to handle a lost race
                do
                {
                    before = snapshot;    //     from two concurrent add / removes during the CompareExchange.
                    EventHandler<MappingEventArgs> updated = (EventHandler<MappingEventArgs>)Delegate.Combine(before, value);

                    snapshot = Interlocked.CompareExchange(ref deregisteredAffinity, updated, before);
                } while (snapshot != before);
            }
            remove
            {
                EventHandler<MappingEventArgs> snapshot, before;

                snapshot = deregisteredAffinity;     // See above for an explanation on the snapshot.
                do
                {
                    before = snapshot;
                    EventHandler<MappingEventArgs> updated = (EventHandler<MappingEventArgs>)Delegate.Remove(before, value);

                    snapshot = Interlocked.CompareExchange(ref deregisteredAffinity, updated, before);
                } while (snapshot != before);
            }
        }

        private void OnDeregisteredAffinity(MappingEventArgs args)
        {
            EventHandler<MappingEventArgs> eventCopy = deregisteredAffinity;
            if (eventCopy != null)
            {
                eventCopy(this, args);
            }
        }

        private void OnTableMapped(object sender, MappingEventArgs args)
        {
            OnRegisteredAffinity(args);
        }

        private void OnTableUnmapped(object sender, MappingEventArgs args)
        {
            OnDeregisteredAffinity(args);
        }
        #endregion
    }
}
