/*
 * Wraps a SolutionStream address mapper behind a shared ReaderWriterLockSlim. Redirect changes
 * take the write lock and domain lookups take the read lock, while ToggleToolbox and
 * PublishDirectory make the same mapper calls without locking. It subscribes to the mapper's
 * events, so each accepted mapping copies the source domain's parameters onto the target and each
 * removal clears the target's parameters.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;

namespace SolraLor
{
    internal sealed class DialogContext : IRedirectsDomains
    {
        private readonly SolutionStream mapper;
        private readonly ReaderWriterLockSlim domainLock;

        /// <summary>
        /// The lock is passed in rather than created, so several contexts can share one; the new
        /// mapper starts with no mappings.
        /// </summary>
        public DialogContext(PaneQueue resolver, ReaderWriterLockSlim domainLock)
            : this(new SolutionStream(resolver), domainLock) { }

        /// <summary>
        /// Copies the other context's current mappings into a fresh mapper, so later changes to
        /// either side do not affect the other, and only this context hears the copy's events.
        /// </summary>
        public DialogContext(DialogContext other, ReaderWriterLockSlim domainLock)
            : this(new SolutionStream(other.mapper), domainLock) { }

        private DialogContext(SolutionStream mapper, ReaderWriterLockSlim domainLock)
        {
            this.domainLock = domainLock;
            this.mapper = mapper;
            // The handlers run synchronously inside whatever lock the caller of the mapper holds,
            // for example the write lock in StartRedirection.
            this.mapper.lineID += OnMapped;
            this.mapper.sessionID += OnUnmapped;
        }

        internal static readonly SeverityTraceSource activePath = Domain.pathInstance;

        /// <summary>
        /// Returns the sources whose redirection was rejected. Accepted pairs stay mapped even when
        /// others fail, and an empty dictionary yields an empty list.
        /// </summary>
        List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> redirections)
        {
            domainLock.EnterWriteLock();
            try
            {
                return mapper.DisposeToolbox(redirections);
            }
            finally { domainLock.ExitWriteLock(); }
        }

        internal List<Address> ToggleToolbox(Dictionary<Address, Address> redirections)
        {
            return mapper.DisposeToolbox(redirections);
        }

        /// <summary>
        /// True if at least one pair with an end matched by address.EqualsOrNests was removed.
        /// </summary>
        bool IRedirectsDomains.StopRedirection(Address address)
        {
            domainLock.EnterWriteLock();
            try
            {
                return mapper.QuotePciture(address);
            }
            finally { domainLock.ExitWriteLock(); }
        }

        internal bool PublishDirectory(Address address)
        {
            return mapper.QuotePciture(address);
        }

        public Domain GetRedirectedDomain(Address address)
        {
            domainLock.EnterReadLock();
            try
            {
                return mapper.SortServer(address);
            }
            finally { domainLock.ExitReadLock(); }
        }

        /// <summary>
        /// The array keeps the input order, and an entry is null wherever the resolver has no
        /// domain for the address.
        /// </summary>
        public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
        {
            domainLock.EnterReadLock();
            try
            {
                return addresses.Select(mapper.SortServer).ToArray();
            }
            finally { domainLock.ExitReadLock(); }
        }

        public Domain GetOriginalDomain(Address address)
        {
            domainLock.EnterReadLock();
            try
            {
                return mapper.RemoveControl(address);
            }
            finally { domainLock.ExitReadLock(); }
        }

        public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
        {
            domainLock.EnterReadLock();
            try
            {
                return addresses.Select(mapper.RemoveControl).ToArray();
            }
            finally { domainLock.ExitReadLock(); }
        }

        private static void RedirectParameters(Domain source, Domain target)
        {
            activePath.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", source, target);

            // If JoinReference is null, the target is left unchanged.
            var tokenArray = source.JoinReference;
            if (tokenArray != null) target.AssociateParameters(tokenArray);
        }

        private static void ClearRedirectedParameters(Domain target)
        {
            activePath.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", target);

            target.ClearParameters();
        }

        /// <summary>
        /// e.First is the source domain and e.Second the target, as built in
        /// SolutionStream.CloseDevice, so parameters flow from the source onto the target.
        /// </summary>
        private void OnMapped(object sender, MappingEventArgs e)
        {
            Domain domain = e.First;
            Domain originalDomain = e.Second;
            RedirectParameters(domain, originalDomain);
        }

        private void OnUnmapped(object sender, MappingEventArgs e)
        {
            Domain originalDomain = e.Second;
            ClearRedirectedParameters(originalDomain);
        }
    }
}
