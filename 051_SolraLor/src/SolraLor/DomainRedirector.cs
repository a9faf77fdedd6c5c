using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;


using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;


namespace SolraLor
{
	/// <summary>
	/// This redirects domains to domains based on their addresses. The possibility
	/// to redirect a domain can be restrained by a sufficient mapping registry.
	/// </summary>
	internal sealed class DomainRedirector : IRedirectsDomains
	{
		private readonly DomainMap map;
		private readonly ReaderWriterLockSlim readerWriterLock;

		/// <summary>
		/// Creates a new redirector that uses the specified mapping registry.
		/// </summary>
		public DomainRedirector(MemoryContextConditionSet domains, ReaderWriterLockSlim readerWriterLock) : this(new DomainMap(domains), readerWriterLock) { }

		/// <summary>
		/// Creates a new redirector that uses the specified mapping registry and
		/// uses the specified redirector as backup registry. (Reserved for
		/// internal use only.)
		/// </summary>
		public DomainRedirector(MemoryContextConditionSet domains, ReaderWriterLockSlim readerWriterLock, DomainRedirector backup) : this(new DomainMap(domains, backup.map), readerWriterLock)
		{}

		/// <summary>
		/// Creates a new redirector that uses the specified mapping registry
		/// to maintain the redirections. (Reserved for internal use only.)
		/// </summary>
		private DomainRedirector(DomainMap map, ReaderWriterLockSlim readerWriterLock)
		{
			this.readerWriterLock = readerWriterLock;
			this.map = map;
			// Handlers run synchronously inside Map and Unmap, so parameter changes happen under
			// whatever lock the caller holds.
			this.map.Mapped += HandleMapped;
			this.map.Unmapped += HandleUnmapped;
		}

		// interface

		internal static readonly SeverityTraceSource Log = Domain.variableCollectionAndwrapperAvailable;
		/// <summary>
		/// This synchronized wrapper for ResolveRedirection, applies a collection
		/// of redirections and is thread-safe.
		/// </summary>
		List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> redirections)
		{
			// Write lock because applying mappings raises Mapped, which changes parameters of the
			// target domains.
			readerWriterLock.EnterWriteLock();
			try
			{
				return map.ApplyMappings(redirections);
			}
			finally
			{
				readerWriterLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// This unsynchronized wrapper for ResolveRedirection, applies a
		/// collection of redirections and is not thread-safe.
		/// </summary>
		internal List<Address> ResolveRedirection(Dictionary<Address, Address> redirections)
		{
			// Takes no lock; callers must already hold the write lock.
			return map.ApplyMappings(redirections);
		}

		/// <summary>
		/// This synchronized wrapper for DeconfigureRedirection, removes the redirection
		/// of one domain and is thread-safe.
		/// </summary>
		bool IRedirectsDomains.StopRedirection(Address address)
		{
			readerWriterLock.EnterWriteLock();
			try
			{
				return map.Unmap(address);
			}
			finally
			{
				readerWriterLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// This unsynchronized wrapper for DeconfigureRedirection, removes the redirection
		/// of one domain and is not thread-safe.
		/// </summary>
		internal bool DeconfigureRedirection(Address address)
		{
			// Takes no lock; callers must already hold the write lock.
			return map.Unmap(address);
		}

		/// <summary>
		/// Gets the currently redirected domain of the specified domain.
		/// </summary>
		/// <param name="address">The address of the domain to look up.</param>
		public Domain GetRedirectedDomain(Address address)
		{
			readerWriterLock.EnterReadLock();
			try
			{
				return map.MapDomain(address);
			}
			finally
			{
				readerWriterLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Gets the current redirected domains of the specified domains.
		/// </summary>
		/// <param name="addresses">The addresses of the domains to look up.</param>
		public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
		{
			readerWriterLock.EnterReadLock();
			try
			{
				// ToArray runs the lookups before the read lock is released; returning the lazy
				// query would run them unlocked.
				return addresses
					.Select(map.MapDomain)
					.ToArray();
			}
			finally
			{
				readerWriterLock.ExitReadLock();
			}
		}
		/// <summary>
		/// Gets the original domain of the redirected domain.
		/// </summary>
		/// <param name="address">The current redirected domain.</param>
		public Domain GetOriginalDomain(Address address)
		{
			readerWriterLock.EnterReadLock();
			try
			{
				return map.ReverseMapDomain(address);
			}
			finally
			{
				readerWriterLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Gets the original domains of the redirected domains.
		/// </summary>
		/// <param name="addresses">The current redirected domains.</param>
		public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
		{
			readerWriterLock.EnterReadLock();
			try
			{
				// Materialised inside the lock for the same reason as GetRedirectedDomains.
				return addresses
					.Select(map.ReverseMapDomain)
					.ToArray();
			}
			finally
			{
				readerWriterLock.ExitReadLock();
			}
		}

		// internals

		private static void ConfigureParameterRedirection(Domain source, Domain target)
		{
			Log.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", source, target);

			// Null means the source has no parameters, and the target is then left unchanged.
			Parameter[] parameters = source.NavigateToolboxAndPublishAssistant;

			if (parameters != null)
			{
				target.AssociateParameters(parameters);
			}
		}

		private static void DeconfigureParameterRedirection(Domain domain)
		{
			Log.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", domain);

			domain.ClearParameters();
		}

		// event handlers

		private void HandleMapped(object sender, MappingEventArgs args)
		{
			Domain first  = args.First;
			Domain second = args.Second;

			// First is the source and Second the target, so parameters flow from source to target.
			ConfigureParameterRedirection(first, second);
		}

		private void HandleUnmapped(object sender, MappingEventArgs args)
		{
			// Only the target's parameters are cleared; the source keeps its own.
			DeconfigureParameterRedirection(args.Second);
		}
	}
}
