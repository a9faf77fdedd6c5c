/*
 * Wraps a MenuItemTokenActivityService mapper to start, stop and query domain redirections. A
 * shared ReaderWriterLockSlim guards the interface and public operations: changes take the write
 * lock and lookups take the read lock. The constructors either build a fresh mapper or one given a
 * parent's mapper. They subscribe to two mapper events, so that a mapping copies the source's
 * parameters onto the target and the other event clears the target's parameters. CloseStub and
 * QuoteOptions make the same mapper calls without taking the lock.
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
    internal sealed class DeploymentListActivityService : IRedirectsDomains
    {
        private readonly MenuItemTokenActivityService mapper;
        private readonly ReaderWriterLockSlim domainsLock;
        /// <summary>
        /// Trace source shared with Domain. RedirectParameters and ClearRedirectedParameters write
        /// their verbose messages to it.
        /// </summary>
        internal static readonly SeverityTraceSource categoryHeader = Domain.previousUserData;

        public DeploymentListActivityService(
            MenuItemSettingsActivityService settings,
            ReaderWriterLockSlim domainsLock)
            : this(new MenuItemTokenActivityService(settings), domainsLock) {}

        /// <summary>
        /// Builds a mapper that is also handed the parent's mapper. The lock is passed in
        /// separately, so it need not be the parent's lock.
        /// </summary>
        public DeploymentListActivityService(
            MenuItemSettingsActivityService settings,
            ReaderWriterLockSlim domainsLock,
            DeploymentListActivityService parent)
            : this(new MenuItemTokenActivityService(settings, parent.mapper), domainsLock) {}

        /// <summary>
        /// Both public constructors end here, so each instance attaches its two handlers exactly
        /// once, to its own mapper.
        /// </summary>
        private DeploymentListActivityService(
            MenuItemTokenActivityService mapper,
            ReaderWriterLockSlim domainsLock)
        {
            this.domainsLock = domainsLock;
            this.mapper = mapper;
            // managerList raises OnMapped and dataInitialized raises OnUnmapped. Both handlers
            // read MappingEventArgs, where First is the source and Second is the target.
            this.mapper.managerList += OnMapped;
            this.mapper.dataInitialized += OnUnmapped;
        }

        List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> redirections)
        {
            // The write lock shuts out the read-locked lookup methods for the whole redirection
            // change. The finally block releases the lock even if IncreaseWindow throws.
            domainsLock.EnterWriteLock();
            try
            {
                return mapper.IncreaseWindow(redirections);
            }
            finally
            {
                domainsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Same mapper call as StartRedirection but with no locking, so the caller must exclude
        /// concurrent readers and writers itself.
        /// </summary>
        internal List<Address> CloseStub(Dictionary<Address, Address> redirections)
        {
            return mapper.IncreaseWindow(redirections);
        }

        bool IRedirectsDomains.StopRedirection(Address address)
        {
            domainsLock.EnterWriteLock();
            try
            {
                return mapper.FormatXmlFile(address);
            }
            finally
            {
                domainsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Unlocked counterpart of StopRedirection, so the caller carries the same synchronization
        /// duty as for CloseStub.
        /// </summary>
        internal bool QuoteOptions(Address address)
        {
            return mapper.FormatXmlFile(address);
        }

        public Domain GetRedirectedDomain(Address address)
        {
            // The read lock lets many lookups run at once while blocking StartRedirection and
            // StopRedirection.
            domainsLock.EnterReadLock();
            try
            {
                return mapper.InsertPciture(address);
            }
            finally
            {
                domainsLock.ExitReadLock();
            }
        }

        public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
        {
            domainsLock.EnterReadLock();
            try
            {
                // ToArray runs inside the try, so every lookup finishes before the read lock is
                // released. Returning the lazy Select would enumerate after ExitReadLock.
                return addresses.Select(mapper.InsertPciture).ToArray();
            }
            finally
            {
                domainsLock.ExitReadLock();
            }
        }

        public Domain GetOriginalDomain(Address address)
        {
            domainsLock.EnterReadLock();
            try
            {
                return mapper.EnablePciture(address);
            }
            finally
            {
                domainsLock.ExitReadLock();
            }
        }

        public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
        {
            domainsLock.EnterReadLock();
            try
            {
                // Evaluated eagerly under the read lock for the same reason as
                // GetRedirectedDomains.
                return addresses.Select(mapper.EnablePciture).ToArray();
            }
            finally
            {
                domainsLock.ExitReadLock();
            }
        }

        private static void RedirectParameters(Domain source, Domain target)
        {
            ((TraceSource)categoryHeader).TraceEvent(
                TraceEventType.Verbose,
                0,
                "Configuring redirection of parameters from \"{0}\" to \"{1}\"",
                source,
                target);
            // Parameters are copied only when the source has some. A null value leaves the
            // target's parameters unchanged.
            var parameters = source.ReplaceDirectoryAndClonePane;
            if (parameters != null)
                target.AssociateParameters(parameters);
        }

        private static void ClearRedirectedParameters(Domain domain)
        {
            ((TraceSource)categoryHeader).TraceEvent(
                TraceEventType.Verbose,
                0,
                "Deconfiguring redirection of parameters of \"{0}\" ",
                domain);
            domain.ClearParameters();
        }

        private void OnMapped(object sender, MappingEventArgs e)
        {
            // e.First is the domain whose parameters are carried over to e.Second.
            var source = e.First;
            var target = e.Second;
            RedirectParameters(source, target);
        }

        private void OnUnmapped(object sender, MappingEventArgs e)
        {
            // Only the target, e.Second, is cleared. The source domain keeps its parameters.
            ClearRedirectedParameters(e.Second);
        }
    }
}
