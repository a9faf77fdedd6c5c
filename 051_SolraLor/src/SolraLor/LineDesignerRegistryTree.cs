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
	/// <summary>
	/// A domain registry with special two-way relationship mapping as provided by <see cref="DockingPaneDictionaryRegistryTree"/>,
	/// where the child domains provide parameters to the parent domains.
	/// </summary>
	internal sealed class LineDesignerRegistryTree : IRedirectsDomains
	{
		/// <summary>
		/// The trace source used for tracing.
		/// </summary>
		internal static readonly SeverityTraceSource trace = Domain.filterHandle;

		/// <summary>
		/// The underlying two-way directional domain relationship dictionary.
		/// </summary>
		private readonly DockingPaneDictionaryRegistryTree relations;

		/// <summary>
		/// A lock guarding access to the registry.
		/// </summary>
		private readonly ReaderWriterLockSlim registryLock;

		/// <summary>
		/// Creates a new empty registry that uses a specific lock.
		/// </summary>
		/// <param name="registry">The underlying domain registry.</param>
		/// <param name="registryLock">The lock guarding access to the registry.</param>
		public LineDesignerRegistryTree(ServerSerializerRegistryTree registry, ReaderWriterLockSlim registryLock)
			: this(new DockingPaneDictionaryRegistryTree(registry), registryLock)
		{
		}

		/// <summary>
		/// Creates a new registry with mapping entries taken from an existing registry that uses a specific lock.
		/// </summary>
		/// <param name="registry">The underlying domain registry.</param>
		/// <param name="registryLock">The lock guarding access to the registry.</param>
		/// <param name="original">The registry from which to take mapping entries.</param>
		public LineDesignerRegistryTree(ServerSerializerRegistryTree registry, ReaderWriterLockSlim registryLock, LineDesignerRegistryTree original)
			: this(new DockingPaneDictionaryRegistryTree(registry, original.relations), registryLock)
		{
		}

		/// <summary>
		/// Creates a new registry using a specific lock.
		/// </summary>
		/// <param name="relations">The underlying two-way directional domain relationship dictionary.</param>
		/// <param name="registryLock">A lock guarding access to the registry.</param>
		private LineDesignerRegistryTree(DockingPaneDictionaryRegistryTree relations, ReaderWriterLockSlim registryLock)
		{
			this.registryLock = registryLock;
			this.relations = relations;
			// Subscribing here ties the parameter setup and teardown to every accepted and removed
			// mapping, including those made through the lock-free internal methods.
			this.relations.userDataID += OnMappingAccepted;
			this.relations.categoryID += OnMappingRemoved;
		}

		#region IRedirectsDomains Members
		
		/// <summary>
		/// The write lock covers the whole batch, so readers never see a partly applied set of
		/// mappings.
		/// </summary>
		List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> mappings)
		{
			registryLock.EnterWriteLock();
			try
			{
				return relations.SortForm(mappings);
			}
			finally
			{
				registryLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Takes no lock; the caller must already hold the registry's write lock or have exclusive
		/// access.
		/// </summary>
		internal List<Address> InsertPane(Dictionary<Address, Address> mappings)
		{
			return relations.SortForm(mappings);
		}

		bool IRedirectsDomains.StopRedirection(Address address)
		{
			registryLock.EnterWriteLock();
			try
			{
				return relations.RebuildImage(address);
			}
			finally
			{
				registryLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Takes no lock; the caller must already hold the write lock.
		/// </summary>
		internal bool LoadControl(Address address)
		{
			return relations.RebuildImage(address);
		}

		public Domain GetRedirectedDomain(Address address)
		{
			registryLock.EnterReadLock();
			try
			{
				return relations.LoadWindow(address);
			}
			finally
			{
				registryLock.ExitReadLock();
			}
		}

		public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
		{
			registryLock.EnterReadLock();
			try
			{
				// The whole batch resolves under one read lock, so every result comes from the
				// same state of the mapping. The array keeps the input order, and unknown
				// addresses give null entries.
				return addresses.Select(relations.LoadWindow).ToArray();
			}
			finally
			{
				registryLock.ExitReadLock();
			}
		}

		public Domain GetOriginalDomain(Address address)
		{
			registryLock.EnterReadLock();
			try
			{
				return relations.QuoteSymbol(address);
			}
			finally
			{
				registryLock.ExitReadLock();
			}
		}

		public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
		{
			registryLock.EnterReadLock();
			try
			{
				// As with the redirected batch, results keep the input order and come from one
				// consistent state.
				return addresses.Select(relations.QuoteSymbol).ToArray();
			}
			finally
			{
				registryLock.ExitReadLock();
			}
		}

		#endregion

		/// <summary>
		/// Configures redirection of parameters from one domain to another.
		/// </summary>
		/// <param name="source">The domain providing the parameters.</param>
		/// <param name="target">The domain receiving the parameters.</param>
		private static void ConfigureRedirection(Domain source, Domain target)
		{
			trace.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", source, target);
			// If the source has no parameters, the target is left unchanged rather than being
			// cleared.
			var parameters = source.EnableEditorAndTestStream;
			if (parameters != null)
			{
				target.AssociateParameters(parameters);
			}
		}

		/// <summary>
		/// Deconfigures redirection of parameters to a domain.
		/// </summary>
		/// <param name="target">The domain that received the parameters.</param>
		private static void DeconfigureRedirection(Domain target)
		{
			trace.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", target);
			target.ClearParameters();
		}

		/// <summary>
		/// Configures redirection when a mapping is accepted.
		/// </summary>
		/// <param name="sender">The relationship dictionary.</param>
		/// <param name="e">The mapped domains.</param>
		private void OnMappingAccepted(object sender, MappingEventArgs e)
		{
			// First is the child and Second is the parent, so the child's parameters are passed to
			// the parent.
			Domain first = e.First, second = e.Second;
			ConfigureRedirection(first, second);
		}

		/// <summary>
		/// Deconfigures redirection when a mapping is removed.
		/// </summary>
		/// <param name="sender">The relationship dictionary.</param>
		/// <param name="e">The unmapped domains.</param>
		private void OnMappingRemoved(object sender, MappingEventArgs e)
		{
			// Only the parent held borrowed parameters, so only the parent is cleared when the
			// pair is removed.
			Domain second = e.Second;
			DeconfigureRedirection(second);
		}
	}
}
