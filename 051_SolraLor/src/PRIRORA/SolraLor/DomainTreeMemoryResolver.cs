/*
 * Wraps a QueueTokenMemoryResolver and guards it with a ReaderWriterLockSlim supplied by the
 * caller. Starting or stopping a redirection takes the write lock, while the redirected and
 * original domain lookups take the read lock. ExtractComponent and ListProcess run the same start
 * and stop operations without locking. The constructor subscribes to two manager events: a
 * redirection being set copies parameters from the first domain to the second, and a redirection
 * being cleared clears the second domain's parameters. The parent-taking constructor builds its
 * manager on top of the parent's manager.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor
{
	internal sealed class DomainTreeMemoryResolver : IRedirectsDomains
	{
		private readonly QueueTokenMemoryResolver _domainManager;
		internal static readonly SeverityTraceSource Tracer = Domain.dataInstance;

	    /// <summary>
	    /// The lock is passed in rather than created here, so it is shared with any other code
	    /// given the same instance.
	    /// </summary>
	    private readonly ReaderWriterLockSlim _lock;


	    public DomainTreeMemoryResolver(VectorTypeMemoryResolver domains, ReaderWriterLockSlim domainsLock)
        :this(new QueueTokenMemoryResolver(domains), domainsLock){}

        /// <summary>
        /// The new manager receives the parent's _domainManager, which links this resolver to its
        /// parent.
        /// </summary>
        public DomainTreeMemoryResolver(VectorTypeMemoryResolver domains, ReaderWriterLockSlim domainsLock, DomainTreeMemoryResolver parent)
        : this(new QueueTokenMemoryResolver(domains, parent._domainManager), domainsLock) { }

        private DomainTreeMemoryResolver(QueueTokenMemoryResolver domainManager, ReaderWriterLockSlim domainsLock)
		{
			_lock = domainsLock;
			_domainManager = domainManager;
			_domainManager.childSession += OnRedirectionSet;
			_domainManager.rootGenerator += OnRedirectionCleared;
		}

		List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> redirections)
		{
			_lock.EnterWriteLock();

			try
			{
				return _domainManager.ListConnection(redirections);
			}
			finally { _lock.ExitWriteLock(); }
		}

		/// <summary>
		/// Calls the same operation as StartRedirection but takes no lock, so any needed locking on
		/// the shared lock is the caller's job.
		/// </summary>
		internal List<Address> ExtractComponent(Dictionary<Address, Address> redirections)
        {
            return _domainManager.ListConnection(redirections);
        }

		bool IRedirectsDomains.StopRedirection(Address address)
		{
			_lock.EnterWriteLock();

			try
			{
				return _domainManager.ViewPartition(address);
			}
			finally { _lock.ExitWriteLock(); }
		}

        /// <summary>
        /// Calls the same operation as StopRedirection but without the write lock.
        /// </summary>
        internal bool ListProcess(Address address)
        {
            return _domainManager.ViewPartition(address);
        }

		public Domain GetRedirectedDomain(Address address)
		{
			_lock.EnterReadLock();

			try
			{
				return _domainManager.RebuildControl(address);
			}
			finally { _lock.ExitReadLock(); }
		}

		public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
		{
			_lock.EnterReadLock();

			try
			{
				// ToArray runs every lookup inside the try, so all of them happen while the read
				// lock is held; returning the lazy Select would run them after the lock is
				// released.
				return addresses.Select(_domainManager.RebuildControl).ToArray();
			}
			finally { _lock.ExitReadLock(); }
		}

		public Domain GetOriginalDomain(Address address)
		{
			_lock.EnterReadLock();

			try
			{
				return _domainManager.DisableRegistry(address);
			}
			finally { _lock.ExitReadLock(); }
		}

		public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
		{
			_lock.EnterReadLock();

			try
			{
				return addresses.Select(_domainManager.DisableRegistry).ToArray();
			}
			finally { _lock.ExitReadLock(); }
		}

        private static void CopyParameters(Domain source, Domain target)
        {
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", source, target);
            var p = source.PrintLineAndJoinDirectory;

            // Parameters are associated only when the source has a non-null value; otherwise the
            // target is left as it was.
            if (p != null)
                target.AssociateParameters(p);
        }

        private static void ClearParameters(Domain domain)
        {
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", domain);

            domain.ClearParameters();
        }

        private void OnRedirectionSet(object sender, MappingEventArgs e)
        {
            // First is treated as the parameter source and Second as the target.
            var domain1 = e.First;
            var domain2 = e.Second;

            CopyParameters(domain1, domain2);
        }

        private void OnRedirectionCleared(object sender, MappingEventArgs e)
        {
            // Only the second domain of the pair has its parameters cleared.
            ClearParameters(e.Second);
        }
    }
}
