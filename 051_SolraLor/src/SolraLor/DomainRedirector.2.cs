/*
 * Redirects domains by pairing a source address with a target in its own DomainMapping and moving
 * parameters as pairs are added and removed. When a pair is accepted, the Mapped handler hands the
 * source's parameters to the target. When a pair is removed, the Unmapped handler clears the
 * target's parameters. Public operations take the shared ReaderWriterLockSlim, for writing on
 * changes and for reading on queries. The NoLock variants are for callers that already hold the
 * write lock, so the handlers run inside the write lock of the operation that triggered them.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;

namespace SolraLor
{
	internal sealed class DomainRedirector : IRedirectsDomains
	{
		private readonly DomainMapping mapping;
		private readonly ReaderWriterLockSlim domainLock;

		public DomainRedirector(IContainsDomains domains, ReaderWriterLockSlim domainLock) 
			: this(new DomainMapping(domains), domainLock) {}

		/// <summary>
		/// Copied redirections raise no Mapped, so ConfigureRedirection does not run again for
		/// them.
		/// </summary>
		public DomainRedirector(IContainsDomains domains, ReaderWriterLockSlim domainLock,
			DomainRedirector other) : this(new DomainMapping(domains, 
			other.mapping), domainLock) {}

		private DomainRedirector(DomainMapping mapping, ReaderWriterLockSlim domainLock) {
			this.domainLock = domainLock;
			this.mapping = mapping;
			this.mapping.Mapped += OnMapped;
			this.mapping.Unmapped += OnUnmapped;
		}

		internal static readonly SeverityTraceSource Log = Domain.reasonHandleAndgeneratorID;

		/// <summary>
		/// Returns the sources that could not be redirected; pairs accepted before a rejection are
		/// kept.
		/// </summary>
		List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> redirections) {
			this.domainLock.EnterWriteLock();
			try {
				return mapping.MapAll(redirections);
			} finally {
				this.domainLock.ExitWriteLock();
			}
		}

		internal List<Address> StartRedirectionNoLock(Dictionary<Address, Address> redirections) {
			return mapping.MapAll(redirections);
		}

		bool IRedirectsDomains.StopRedirection(Address address) {
			domainLock.EnterWriteLock();
			try {
				return mapping.Unmap(address);
			} finally {
				domainLock.ExitWriteLock();
			}
		}

		internal bool StopRedirectionNoLock(Address address) {
			return mapping.Unmap(address);
		}

        /// <summary>
        /// Gives the target for a redirected source, and the address's own domain for any other
        /// address.
        /// </summary>
        public Domain GetRedirectedDomain(Address address)
        {
            domainLock.EnterReadLock();
            try {
                return mapping.GetMapped(address);
            } finally {
                domainLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Results are in the same order as the input; the sequence is enumerated inside the read
        /// lock.
        /// </summary>
        public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
        {
            domainLock.EnterReadLock();
            try {
                return addresses.Select(mapping.GetMapped).ToArray();
            } finally {
                domainLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The inverse of GetRedirectedDomain: a target gives its source, and any other address
        /// gives its own domain.
        /// </summary>
        public Domain GetOriginalDomain(Address address)
        {
            domainLock.EnterReadLock();
            try {
                return mapping.GetReverseMapped(address);
            } finally {
                domainLock.ExitReadLock();
            }
        }

        public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
        {
            domainLock.EnterReadLock();
            try {
                return addresses.Select(mapping.GetReverseMapped).ToArray();
            } finally {
                domainLock.ExitReadLock();
            }
        }

        internal Dictionary<Address, Address> GetRedirections()
        {
            domainLock.EnterReadLock();
            try {
                return mapping.Mappings;
            } finally {
                domainLock.ExitReadLock();
            }
        }

		/// <summary>
		/// Reads source.DisconnectViewAndDeleteImage and passes it to the target only when it is
		/// not null; otherwise the target keeps its parameters.
		/// </summary>
		private static void ConfigureRedirection(Domain source, Domain target) {
			Log.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"",
				source, target);

			var parameters = source.DisconnectViewAndDeleteImage;
			if (parameters != null) {
				target.AssociateParameters(parameters);
			}
		}

		private static void DeconfigureRedirection(Domain domain) {
			Log.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ",
				domain);

			domain.ClearParameters();
		}

		private void OnMapped(object sender, MappingEventArgs e) {
			var source = e.First;
			var target = e.Second;

			ConfigureRedirection(source, target);
		}

		/// <summary>
		/// Only the target's parameters are cleared; this handler does not change the source
		/// domain.
		/// </summary>
		private void OnUnmapped(object sender, MappingEventArgs e) {
			DeconfigureRedirection(e.Second);
		}
	}
}
