/*
 * Implements IRedirectsDomains over a private DomainMap and guards every access with a
 * ReaderWriterLockSlim that the caller supplies and may share. Interface methods that change pairs
 * take the write lock, and lookups take the read lock. The internal Unlocked variants skip locking
 * for callers that already hold it. The map's events are subscribed at construction: mapping
 * copies the original domain's parameters onto the redirect domain, and unmapping clears the
 * redirect's parameters. Both handlers therefore run inside Map or Unmap, under whatever lock the
 * caller holds.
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
    internal sealed class DomainRedirector :
        IRedirectsDomains
    {
        internal static readonly SeverityTraceSource tracing = Domain.TraceSource;

        private readonly DomainMap domainMap           = null;
        private readonly ReaderWriterLockSlim syncLock = null;


        public DomainRedirector(IContainsDomains domains, ReaderWriterLockSlim syncLock) 
            : this(new DomainMap(domains), syncLock)
        {
        }

        /// <summary>
        /// The copied pairs enter the new map directly without raising Mapped, so no parameters are
        /// associated for them here.
        /// </summary>
        public DomainRedirector(IContainsDomains domains, ReaderWriterLockSlim syncLock, DomainRedirector other) 
            : this(new DomainMap(domains, other.domainMap), syncLock)
        {
        }

        private DomainRedirector(DomainMap domainMap, ReaderWriterLockSlim syncLock)
        {
            this.syncLock         = syncLock;
            this.domainMap = domainMap;
            this.domainMap.Mapped += OnDomainMapped;
            this.domainMap.Unmapped   += OnDomainUnmapped;
        }

        #region IRedirectsDomains Members

        /// <summary>
        /// As an explicit interface member, this is callable only through an IRedirectsDomains
        /// reference.
        /// </summary>
        List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> mappings)
        {
            syncLock.EnterWriteLock();
            try
            {
                return domainMap.MapAll(mappings);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Intended for callers that already hold syncLock in write mode.
        /// </summary>
        internal List<Address> StartRedirectionUnlocked(Dictionary<Address, Address> mappings)
        {
            return domainMap.MapAll(mappings);
        }

        bool IRedirectsDomains.StopRedirection(Address address)
        {
            syncLock.EnterWriteLock();
            try
            {
                return domainMap.Unmap(address);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        internal bool StopRedirectionUnlocked(Address address)
        {
            return domainMap.Unmap(address);
        }

        public Domain GetRedirectedDomain(Address address)
        {
            syncLock.EnterReadLock();
            try
            {
                return domainMap.GetRedirectedDomain(address);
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
                // ToArray runs the lazy Select while the read lock is held. Returning the query
                // itself would run the lookups after the lock is released.
                return addresses.Select(domainMap.GetRedirectedDomain).ToArray();
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        public Domain GetOriginalDomain(Address address)
        {
            syncLock.EnterReadLock();
            try
            {
                return domainMap.GetOriginalDomain(address);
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
                return addresses.Select(domainMap.GetOriginalDomain).ToArray();
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        /// <summary>
        /// A copy of the original-to-redirected address pairs, taken under the read lock.
        /// </summary>
        internal Dictionary<Address, Address> GetRedirections()
        {
            syncLock.EnterReadLock();
            try
            {
                return domainMap.Mappings;
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        #endregion

        #region Private Support Methods

        /// <summary>
        /// A null parameter array skips the association, so the redirect domain keeps whatever
        /// parameters it already had.
        /// </summary>
        private static void ConfigureRedirection(Domain original, Domain redirect)
        {
            tracing.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", original, redirect);
            Parameter[] orignalParameters = original.Parameters;
            if (orignalParameters != null)
            {
                redirect.AssociateParameters(orignalParameters);
            }
        }

        private static void DeconfigureRedirection(Domain domain)
        {
            tracing.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", domain);
            domain.ClearParameters();
        }

        #endregion

        #region Domain Mapping Members

        private void OnDomainMapped(object sender, MappingEventArgs args)
        {
            Domain firstDomain    = args.First;
            Domain secondDomain = args.Second;
            ConfigureRedirection(firstDomain, secondDomain);
        }

        private void OnDomainUnmapped(object sender, MappingEventArgs args)
        {
            // Only the redirect domain (Second) has its parameters cleared, and the original
            // domain is left unchanged.
            DeconfigureRedirection(args.Second);
        }
        #endregion
    }
}
