/*
 * Redirects parameters between paired domains by reacting to an AddressMappingTable's events. When
 * a pair is mapped, the source domain's parameters are associated with the target domain. When a
 * pair is unmapped, only the target domain's parameters are cleared. The interface methods take
 * the shared write lock, the queries take the read lock, and the Core variants take no lock so
 * callers already holding it can use them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;

namespace SolraLor
{
    ///<summary>
    /// A class for redirecting parameters between mapped domains
    ///</summary>
    internal sealed class ParameterRedirector : IRedirectsDomains
    {
        private readonly AddressMappingTable mappings;
        private readonly ReaderWriterLockSlim syncLock;

        /// <summary>
        /// The domains argument is handed to the table as its domain container.
        /// </summary>
        public ParameterRedirector(BitmapOptionsMethodTree domains, ReaderWriterLockSlim syncLock)
            : this(new AddressMappingTable(domains), syncLock)
        { }

        public ParameterRedirector(BitmapOptionsMethodTree domains, ReaderWriterLockSlim syncLock, ParameterRedirector other)
            : this(new AddressMappingTable(domains, other.mappings), syncLock)
        { }

        private ParameterRedirector(AddressMappingTable mappings, ReaderWriterLockSlim syncLock)
        {
            this.syncLock = syncLock;
            this.mappings = mappings;
            this.mappings.Mapped += OnMapped;
            this.mappings.Unmapped += OnUnmapped;
        }

		internal static readonly SeverityTraceSource traceSource = Domain.syncObjectIDAndpreviousLine;

		/// <summary>
		/// Returns the original addresses of the pairs that could not be mapped; each successful
		/// pair has already redirected its parameters through OnMapped before this returns.
		/// </summary>
		List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> pairs)
        {
            syncLock.EnterWriteLock();
            try
            {
                return mappings.MapAll(pairs);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock, so the caller must already hold the write lock.
        /// </summary>
        internal List<Address> StartRedirectionCore(Dictionary<Address, Address> pairs)
        {
            return mappings.MapAll(pairs);
        }

        bool IRedirectsDomains.StopRedirection(Address address)
        {
            syncLock.EnterWriteLock();
            try
            {
                return mappings.Unmap(address);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        internal bool StopRedirectionCore(Address address)
        {
            return mappings.Unmap(address);
        }

        public Domain GetRedirectedDomain(Address address)
        {
            syncLock.EnterReadLock();
            try
            {
                return mappings.GetMappedDomain(address);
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
                // Gives one domain per address in the same order; unmapped addresses yield their
                // own domain.
                return addresses.Select(mappings.GetMappedDomain).ToArray();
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
                return mappings.GetReverseMappedDomain(address);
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
                return addresses.Select(mappings.GetReverseMappedDomain).ToArray();
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }
        /// <summary>
        /// When the source has no parameters, the target is left as it is.
        /// </summary>
        private static void RedirectParameters(Domain source, Domain target)
        {
			traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", source, target);

			var parameters = source.PublishViewAndPublishLine;
            if (parameters != null)
                target.AssociateParameters(parameters);
        }

        private static void ClearRedirection(Domain domain)
        {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", domain);

            domain.ClearParameters();
        }

		/// <summary>
		/// The table builds MappingEventArgs as (original, target), so parameters flow from the
		/// original domain to the target.
		/// </summary>
		private void OnMapped(object sender, MappingEventArgs e)
		{
			Domain domain = e.First, otherDomain = e.Second;
			RedirectParameters(domain, otherDomain);
		}
		private void OnUnmapped(object sender, MappingEventArgs e)
        {
            // Only the target of the removed pair is cleared; the source domain keeps its
            // parameters.
            ClearRedirection(e.Second);
        }

    }
}
