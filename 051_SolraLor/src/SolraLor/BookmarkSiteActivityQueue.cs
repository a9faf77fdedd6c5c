/*
 * Wraps a two-way address mapping so that one domain can be redirected to another, with a
 * caller-supplied reader/writer lock around each lookup and change. Creating or removing a
 * redirection takes the write lock, and lookups and snapshots take the read lock. The inner store
 * raises its events synchronously during those calls, so the parameter copying and clearing done
 * by the handlers happens while the write lock is still held. JoinCommand and ChangeVector do the
 * same changes without locking.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;

namespace SolraLor
{
    /// <summary>
    /// Lookup of <see cref="Domain"/> redirections with read/write access locking.
    /// </summary>
    internal sealed class BookmarkSiteActivityQueue : IRedirectsDomains
    {
        /// <summary>
        /// Keeps the redirections in both directions. Redirected lookups read it forwards, and
        /// original lookups read it in reverse.
        /// </summary>
        private readonly StreamSiteActivityQueue _baseLookup;
        /// <summary>
        /// The lock is passed in rather than created here, so several objects built with the same
        /// instance share one lock. This class never disposes it.
        /// </summary>
        private readonly ReaderWriterLockSlim _lockSlim;

        /// <summary>
        /// <see cref="Trace"/> logger.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823",
            Justification = "Called by including file(s) based on build options.")]
        internal static readonly SeverityTraceSource TraceSource = Domain.nameCollectionAndfirstUserData;

        public BookmarkSiteActivityQueue(IContainsDomains registeredDomains, ReaderWriterLockSlim lockSlim)
            : this(new StreamSiteActivityQueue(registeredDomains), lockSlim)
        {
        }

        /// <summary>
        /// Copies the other instance's pairs into a new store with a new domain source. The copy
        /// raises no mapped events, so parameters are not associated again for pairs that already
        /// existed.
        /// </summary>
        public BookmarkSiteActivityQueue(
            IContainsDomains registeredDomains, ReaderWriterLockSlim lockSlim,
            BookmarkSiteActivityQueue other)
            : this(new StreamSiteActivityQueue(registeredDomains, other._baseLookup), lockSlim)
        {
        }

        private BookmarkSiteActivityQueue(StreamSiteActivityQueue baseLookup, ReaderWriterLockSlim lockSlim)
        {
            _lockSlim = lockSlim;

            _baseLookup = baseLookup;
            // The handlers are attached to the new store only. The events of the copied instance's
            // store still go to its own handlers.
            _baseLookup.nodeLength += OnMapped;
            _baseLookup.nextReason += OnUnmapped;
        }

        List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> registeredMap)
        {
            _lockSlim.EnterWriteLock();
            try
            {
                // Each pair is tried in turn against the same checks as a single mapping, and
                // accepted pairs stay even if a later one is refused. The returned list is built
                // from the refused pairs, so an empty list means every pair was accepted.
                return _baseLookup.ClosePartition(registeredMap);
            }
            finally
            {
                _lockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock, so the caller must hold the write lock or otherwise have exclusive
        /// access.
        /// </summary>
        internal List<Address> JoinCommand(Dictionary<Address, Address> registeredMap)
        {
            return _baseLookup.ClosePartition(registeredMap);
        }

        bool IRedirectsDomains.StopRedirection(Address address)
        {
            _lockSlim.EnterWriteLock();
            try
            {
                // Removes the pair whether the address is its source or its target, and returns
                // true if anything was removed.
                return _baseLookup.ClearStore(address);
            }
            finally
            {
                _lockSlim.ExitWriteLock();
            }
        }

        internal bool ChangeVector(Address address)
        {
            return _baseLookup.ClearStore(address);
        }

        /// <summary>
        /// Fetch the registered <see cref="Domain"/> by <see cref="Address"/>.
        /// </summary>
        /// <param name="address">The internet <see cref="Address"/> of the <see cref="Domain"/>.</param>
        /// <returns>The registered <see cref="Domain"/>.</returns>
        public Domain GetRedirectedDomain(Address address)
        {
            _lockSlim.EnterReadLock();
            try
            {
                // With A redirected to B, both A and B give domain B. An address that is not a
                // source gives its own registered domain.
                return _baseLookup.IncreasePlugin(address);
            }
            finally
            {
                _lockSlim.ExitReadLock();
            }
        }

        /// <summary>
        /// Fetch the registered <see cref="Domain"/>s by <see cref="Address"/>es.
        /// </summary>
        /// <param name="addresses">The internet <see cref="Address"/>es of the <see cref="Domain"/>s.</param>
        /// <returns>The registered <see cref="Domain"/>s.</returns>
        public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
        {
            _lockSlim.EnterReadLock();
            try
            {
                return addresses.Select(_baseLookup.IncreasePlugin).ToArray();
            }
            finally
            {
                _lockSlim.ExitReadLock();
            }
        }

        /// <summary>
        /// Fetch the registered <see cref="Domain"/> by <see cref="Address"/>.
        /// </summary>
        /// <param name="address">The internet <see cref="Address"/> of the <see cref="Domain"/>.</param>
        /// <returns>The registered <see cref="Domain"/>.</returns>
        public Domain GetOriginalDomain(Address address)
        {
            _lockSlim.EnterReadLock();
            try
            {
                // Reverse direction: with A redirected to B, B gives domain A and A gives domain
                // A.
                return _baseLookup.ClearView(address);
            }
            finally
            {
                _lockSlim.ExitReadLock();
            }
        }

        /// <summary>
        /// Fetch the registered <see cref="Domain"/>s by <see cref="Address"/>es.
        /// </summary>
        /// <param name="addresses">The internet <see cref="Address"/>es of the <see cref="Domain"/>s.</param>
        /// <returns>The registered <see cref="Domain"/>s.</returns>
        public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
        {
            _lockSlim.EnterReadLock();
            try
            {
                return addresses.Select(_baseLookup.ClearView).ToArray();
            }
            finally
            {
                _lockSlim.ExitReadLock();
            }
        }

        /// <summary>
        /// Get the <see cref="Address"/>es of all <see cref="Domain"/>s with established redirections.
        /// </summary>
        internal Dictionary<Address, Address> DeleteStub()
        {
            _lockSlim.EnterReadLock();
            try
            {
                // The property builds a new dictionary, so the caller can change it after the read
                // lock is released.
                return _baseLookup.ChangeVector;
            }
            finally
            {
                _lockSlim.ExitReadLock();
            }
        }

        private static void RedirectParameters(Domain domain, Domain otherDomain)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                @"Configuring redirection of parameters from ""{0}"" to ""{1}""", domain, otherDomain);

            Parameter[] parameters = domain.OrderActivityAndFindStore;
            // If the source has no parameters, association is skipped and the target keeps what it
            // had.
            if (parameters != null)
            {
                otherDomain.AssociateParameters(parameters);
            }
        }

        private static void ClearRedirectedParameters(Domain domain)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                @"Deconfiguring redirection of parameters of ""{0}"" ", domain);

            domain.ClearParameters();
        }

        private void OnMapped(object sender, MappingEventArgs eventArgs)
        {
            var domain = eventArgs.First;
            var otherDomain = eventArgs.Second;
            RedirectParameters(domain, otherDomain);
        }

        private void OnUnmapped(object sender, MappingEventArgs eventArgs)
        {
            // Only the target's parameters are cleared, and the source domain is left unchanged.
            ClearRedirectedParameters(eventArgs.Second);
        }
    }
}
