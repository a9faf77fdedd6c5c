/*
 * Exposes the redirection table behind a reader-writer lock supplied by the caller. Changes run
 * under the write lock and lookups under the read lock. The object subscribes to the table's map
 * and unmap events, so accepting a pair passes the source domain's parameters to the target
 * domain, and removing a pair clears the target's parameters. The internal change methods call the
 * table directly without taking the lock.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal sealed class SolutionOptions : IRedirectsDomains
    {
        static readonly SeverityTraceSource _Output = Domain.keywordsInitialized;

        private readonly ReferenceTable redirections;

        private readonly ReaderWriterLockSlim syncLock;

        public SolutionOptions(ComponentHelper components, ReaderWriterLockSlim syncLock)
            : this(new ReferenceTable(components), syncLock)
        {
        }


        /// <summary>
        /// Copies another instance's pairs into a table bound to new components. Copied pairs raise
        /// no map event, so this constructor associates no parameters for them.
        /// </summary>
        public SolutionOptions(ComponentHelper components, ReaderWriterLockSlim syncLock,
            SolutionOptions other)
            : this(new ReferenceTable(components, other.redirections), syncLock)
        {
        }


        private SolutionOptions(ReferenceTable table, ReaderWriterLockSlim syncLock)
        {
            this.syncLock = syncLock;
            redirections = table;
            // Subscribing here makes every later map or unmap on the table update domain
            // parameters.
            redirections.filterHeader += OnMapped;
            redirections.previousUri += OnUnmapped;
        }

        /// <summary>
        /// Maps all given pairs under one write lock and returns what the table reports for the
        /// rejected ones.
        /// </summary>
        List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> mappings)
        {
            syncLock.EnterWriteLock();
            try
            {
                return redirections.UnregisterPane(mappings);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }


        /// <summary>
        /// Does the same as StartRedirection but takes no lock, leaving synchronisation to the
        /// caller.
        /// </summary>
        internal List<Address> UnregisterDialog(Dictionary<Address, Address> mappings) => redirections.UnregisterPane(mappings);

        bool IRedirectsDomains.StopRedirection(Address address)
        {
            syncLock.EnterWriteLock();
            try
            {
                return redirections.CopyLine(address);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }


        /// <summary>
        /// Does the same as StopRedirection but takes no lock, leaving synchronisation to the
        /// caller.
        /// </summary>
        internal bool ResolveGroup(Address address) => redirections.CopyLine(address);

        public Domain GetRedirectedDomain(Address address)
        {
            syncLock.EnterReadLock();
            try
            {
                return redirections.CloneProject(address);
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
                // The whole batch is translated under a single read lock, so no change can land
                // between two addresses of the same call.
                return addresses.Select(redirections.CloneProject).ToArray();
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
                return redirections.BatchBuildAspect(address);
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
                return addresses.Select(redirections.BatchBuildAspect).ToArray();
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }


        static void RedirectParameters(Domain source, Domain target)
        {
            _Output.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", source, target);
            // A source without parameters leaves the target's parameters as they were.
            var parameters = source.ViewWindow;
            if (parameters != null)
            {
                target.AssociateParameters(parameters);
            }
        }


        static void ClearRedirection(Domain domain)
        {
            _Output.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", domain);
            domain.ClearParameters();
        }


        void OnMapped(object sender, MappingEventArgs args)
        {
            Domain source = args.First;
            Domain target = args.Second;
            RedirectParameters(source, target);
        }


        /// <summary>
        /// Only the target's parameters are cleared; the source keeps its own.
        /// </summary>
        void OnUnmapped(object sender, MappingEventArgs args) => ClearRedirection(args.Second);
    }
}
