/*
 * Wraps an EditorOptions store of source-to-target address affinities behind a reader-writer lock.
 * Registering and deregistering through IRegistersAffinities takes the write lock, while lookups
 * and pair snapshots take the read lock. A child instance is built over the parent's options.
 * Events raised by the options are re-raised as RegisteredAffinity and DeregisteredAffinity. The
 * internal FormatOutline and DeleteIcon skip locking and expect the caller to already hold the
 * write lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal sealed class WindowDictionary : IRegistersAffinities
    {
        private readonly EditorOptions options;
        /// <summary>
        /// The caller supplies the lock, so several instances can share one lock; this class never
        /// disposes it.
        /// </summary>
        private readonly ReaderWriterLockSlim syncLock;
        private EventHandler<MappingEventArgs> registeredAffinity;
        private EventHandler<MappingEventArgs> deregisteredAffinity;

        public WindowDictionary(IContainsDomains domains, ReaderWriterLockSlim syncLock) : this(new EditorOptions(domains), syncLock)
        {
        }

        public WindowDictionary(IContainsDomains domains, ReaderWriterLockSlim syncLock, WindowDictionary parent) : this(new EditorOptions(domains, parent.options), syncLock)
        {
        }

        private WindowDictionary(EditorOptions options, ReaderWriterLockSlim syncLock)
        {
            this.syncLock      = syncLock;
            this.options = options;
            // The options' reasonID and wrapperCollection events feed RegisteredAffinity and
            // DeregisteredAffinity respectively.
            this.options.reasonID += OnOptionsRegisteredAffinity;
            this.options.wrapperCollection += OnOptionsDeregisteredAffinity;
        }
        /// <summary>
        /// This is an explicit interface implementation, so only callers holding an
        /// IRegistersAffinities reference get this locking version; FormatOutline does the same
        /// work without the lock.
        /// </summary>
        bool IRegistersAffinities.Register(PRIRORA.SolraLor.Address source, PRIRORA.SolraLor.Address target)
        {
            this.syncLock.EnterWriteLock();
            try
            {
                return FormatOutline(source, target);
            }
            finally
            {
                this.syncLock.ExitWriteLock();
            }
        }

        internal bool FormatOutline(PRIRORA.SolraLor.Address source, PRIRORA.SolraLor.Address target)
        {
            // WriteLock already handled by caller
            return this.options.DeleteIcon(source, target);
        }

        bool IRegistersAffinities.Deregister(PRIRORA.SolraLor.Address address)
        {
            this.syncLock.EnterWriteLock();
            try
            {
                return DeleteIcon(address);
            }
            finally
            {
                this.syncLock.ExitWriteLock();
            }
        }
        internal bool DeleteIcon(PRIRORA.SolraLor.Address address)
        {
            // WriteLock already handled by caller
            return this.options.FormatNetwork(address);
        }

        public Domain Lookup(PRIRORA.SolraLor.Address address)
        {

            this.syncLock.EnterReadLock();
            try
            {
                var domain = this.options.UnregisterPage(address);

                // A domain whose address equals the queried address does not count as a hit; only
                // a different domain is returned, and otherwise the second source is tried.
                if (domain != null && domain.Address != address)
                {
                    return     domain;
                }

                // This source is consulted only when the first gave null or the queried address
                // itself; if it does the same, Lookup returns null.
                domain = this.options.SelectAction(address);

                if (domain != null && domain.Address != address)
                {
                    return     domain;
                }

                return       null;
            }

            finally
            {
                this.syncLock.ExitReadLock();
            }
        }

        public System.Collections.Generic.Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> GetRegisteredPairs()
        {
            this.syncLock.EnterReadLock();
            try
            {
                // The read lock keeps registrations made through this object from changing the
                // pairs while they are read.
                return     this.options.UnregisterCommand();
            }
            finally
            {
                this.syncLock.ExitReadLock();
            }
        }

        public event EventHandler<MappingEventArgs> RegisteredAffinity
        {
            add
            {
                EventHandler<MappingEventArgs> previous;
                // Lock-free add: combine with the current delegate and publish it with
                // CompareExchange. If another thread changed the field in between, the exchange
                // fails and the loop retries with the new value, so no handler is lost.
                while (true)
                {
                    var current = this.registeredAffinity;
                    var combined = (EventHandler<MappingEventArgs>) System.Delegate.Combine(current, value);
                    previous = System.Threading.Interlocked.CompareExchange(ref this.registeredAffinity, combined, current);
                    if (previous == current)
                    {
                        break;
                    }
                }
            }
            remove
            {
                EventHandler<MappingEventArgs> previous;
                // Removal uses the same retry pattern; Delegate.Remove returns null when the last
                // handler goes, which leaves the field null.
                while (true)
                {
                    var current = this.registeredAffinity;
                    var reduced = (EventHandler<MappingEventArgs>) System.Delegate.Remove(current, value);
                    previous = System.Threading.Interlocked.CompareExchange(ref this.registeredAffinity, reduced, current);
                    if (previous == current)
                    {
                        break;
                    }
                }
            }
        }

        private void OnRegisteredAffinity(MappingEventArgs args)
        {
            // The null-conditional reads the field once, so a handler removed concurrently cannot
            // cause a null dereference here.
            registeredAffinity?.Invoke(this, args);
        }

        public event EventHandler<MappingEventArgs> DeregisteredAffinity
        {
            add
            {
                // Uses the same compare-and-swap pattern as RegisteredAffinity, on the separate
                // deregisteredAffinity field.
                EventHandler<MappingEventArgs> previous;
                while (true)
                {
                    var current = this.deregisteredAffinity;
                    var combined = (EventHandler<MappingEventArgs>) System.Delegate.Combine(current, value);
                    previous = System.Threading.Interlocked.CompareExchange(ref this.deregisteredAffinity, combined, current);
                    if (previous == current)
                    {
                        break;
                    }
                }
            }
            remove
            {
                EventHandler<MappingEventArgs> previous;
                while (true)
                {
                    var current = this.deregisteredAffinity;
                    var reduced = (EventHandler<MappingEventArgs>) System.Delegate.Remove(current, value);
                    previous = System.Threading.Interlocked.CompareExchange(ref this.deregisteredAffinity, reduced, current);
                    if (previous == current)
                    {
                        break;
                    }
                }
            }
        }

        private void OnDeregisteredAffinity(MappingEventArgs args)
        {
            deregisteredAffinity?.Invoke(this, args);
        }

        /// <summary>
        /// Re-raises the event with this object as sender, so subscribers never see the options
        /// instance.
        /// </summary>
        private void OnOptionsRegisteredAffinity(object sender, MappingEventArgs args)
        {
            OnRegisteredAffinity(args);
        }

        private void OnOptionsDeregisteredAffinity(object sender, MappingEventArgs args)
        {
            OnDeregisteredAffinity(args);
        }
    }
}
