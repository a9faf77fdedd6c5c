/*
 * Puts a reader-writer lock around a PaneSiteOutlineAttribute that redirects one address to
 * another, and turns each added or removed redirection into a parameter change on the domains
 * involved. Writes through the interface take the write lock and lookups take the read lock. The
 * internal twins of the write methods take no lock, so their caller must already hold the write
 * lock. The mapper raises its mapped and unmapped events synchronously from inside those calls, so
 * the parameter copying and clearing below run while the write lock is still held.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;

namespace SolraLor
{
    internal sealed class ActivityAttributeOutlineAttribute : IRedirectsDomains
    {
        /// <summary>
        /// Trace source shared with Domain.fontEnabledAnduserDataMap; here only the static
        /// redirection helpers write to it.
        /// </summary>
        internal static readonly SeverityTraceSource lockCache = Domain.fontEnabledAnduserDataMap;

        private readonly PaneSiteOutlineAttribute mapper;
        private readonly ReaderWriterLockSlim syncLock;

        #region Constructors

        /// <summary>
        /// Both public constructors build their own mapper; the second copies the source's address
        /// pairs but resolves them against the given domains.
        /// </summary>
        public ActivityAttributeOutlineAttribute(IContainsDomains domains, ReaderWriterLockSlim syncLock) : this(new PaneSiteOutlineAttribute(domains), syncLock) { }
        public ActivityAttributeOutlineAttribute(IContainsDomains domains, ReaderWriterLockSlim syncLock, ActivityAttributeOutlineAttribute source) : this(new PaneSiteOutlineAttribute(domains, source.mapper), syncLock) { }

        /// <summary>
        /// Handlers are attached only after the mapper exists, so pairs copied in from a source
        /// raise no mapped event and get no parameters associated; only redirections added later
        /// do.
        /// </summary>
        private ActivityAttributeOutlineAttribute(PaneSiteOutlineAttribute mapper, ReaderWriterLockSlim syncLock)
        {
            this.syncLock = syncLock;
            this.mapper = mapper;

            this.mapper.currentTimer += OnMapped;
            this.mapper.pathAvailable += OnUnmapped;
        }
        #endregion

        #region IRedirectsDomains

        /// <summary>
        /// Pairs are tried one by one. The returned list holds the keys whose redirection was
        /// refused, and pairs accepted before a refusal stay in place.
        /// </summary>
        List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> redirections)
        {
            syncLock.EnterWriteLock();
            
            try
            {
                return mapper.BuildMethod(redirections);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Same as StartRedirection but without the lock.
        /// </summary>
        internal List<Address> RegisterTreeNode(Dictionary<Address, Address> redirections)
        {
            return mapper.BuildMethod(redirections);
        }

        /// <summary>
        /// Returns true if address was on either side of a redirection; the unmapped event then
        /// clears the target's parameters.
        /// </summary>
        bool IRedirectsDomains.StopRedirection(Address address)
        {
            syncLock.EnterWriteLock();

            try
            {
                return mapper.SaveAssembly(address);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        internal bool OpenCondition(Address address)
        {
            return mapper.SaveAssembly(address);
        }

        #endregion

        #region Redirected domains

        /// <summary>
        /// An address that is not redirected yields the domain at that address itself, which may be
        /// null when nothing is registered there.
        /// </summary>
        public Domain GetRedirectedDomain(Address address)
        {
            syncLock.EnterReadLock();

            try
            {
                return mapper.EditTextFile(address);
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
        {
            syncLock.EnterReadLock();

            try
            {
                // ToArray forces the lazy Select to run while the read lock is held; returning the
                // query itself would run the lookups after the lock is released.
                return addresses.Select(mapper.EditTextFile).ToArray();
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Follows the reverse direction: for a redirection target it returns the domain redirected
        /// to it, otherwise the domain at address.
        /// </summary>
        public Domain GetOriginalDomain(Address address)
        {
            syncLock.EnterReadLock();

            try
            {
                return mapper.DetachDirectory(address);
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
                return addresses.Select(mapper.DetachDirectory).ToArray();
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }


        #endregion

        internal Dictionary<Address, Address> ResolveOutline()
        {
            syncLock.EnterReadLock();

            try
            {
                // The property builds a new dictionary, so the caller can enumerate it after the
                // lock is released without seeing later changes.
                return mapper.OpenCondition;
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        #region Event Subscriptions

        private static void ConfigureRedirection(Domain source, Domain target)
        {
            ActivityAttributeOutlineAttribute.lockCache.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", source, target);

            // When the source has no parameters the target is left as it is.
            var parameters = source.InsertTreeNodeAndReplacePage;
            if (parameters != null)
                target.AssociateParameters(parameters);
        }

        private static void DeconfigureRedirection(Domain target)
        {
            ActivityAttributeOutlineAttribute.lockCache.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", target);

            target.ClearParameters();
        }

        private void OnMapped(object sender, MappingEventArgs args)
        {
            // First is the mapped domain and Second the actual one, as ResolveOutline builds the
            // args, so parameters flow from the mapped address's domain to its target.
            var first = args.First;
            var second = args.Second;

            ConfigureRedirection(first, second);
        }

        private void OnUnmapped(object sender, MappingEventArgs args)
        {
            DeconfigureRedirection(args.Second);
        }

        #endregion
    }
}
