using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;

namespace SolraLor
{
	/// <summary>
	/// Every accepted mapping copies the source's parameters onto the target, and removing the
	/// mapping clears the target's parameters.
	/// </summary>
	sealed class VectorTableSymbolSite : IRedirectsDomains
	{
		readonly DeviceTreeSymbolSite mappings;
		readonly ReaderWriterLockSlim syncLock;
		public VectorTableSymbolSite(IContainsDomains domains, ReaderWriterLockSlim syncLock) : this(new DeviceTreeSymbolSite(domains), syncLock) { }
		/// <summary>
		/// Takes over the other site's pairs but raises no mapped events for them, so redirected
		/// parameters are not configured again.
		/// </summary>
		public VectorTableSymbolSite(IContainsDomains domains, ReaderWriterLockSlim syncLock, VectorTableSymbolSite other) : this(new DeviceTreeSymbolSite(domains, other.mappings), syncLock) { }
		VectorTableSymbolSite(DeviceTreeSymbolSite mappings, ReaderWriterLockSlim syncLock)
		{
			this.syncLock = syncLock;
			this.mappings = mappings;
			this.mappings.valuesPosition += OnMapped;
			this.mappings.firstPath += OnUnmapped;
		}

		internal static readonly SeverityTraceSource activeSession = Domain.activeContainerAndoptionsCache;

		List<PRIRORA.SolraLor.Address> IRedirectsDomains.StartRedirection(Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> redirections)
		{
			syncLock.EnterWriteLock();
			try
			{
				return mappings.UncheckAssembly(redirections);
			}
			finally
			{
				syncLock.ExitWriteLock();
			}
		}
		/// <summary>
		/// Lock-free twin of StartRedirection; the caller must hold the write lock.
		/// </summary>
		internal List<PRIRORA.SolraLor.Address> DisposeFunction(Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> redirections)
		{
			return mappings.UncheckAssembly(redirections);
		}
		bool IRedirectsDomains.StopRedirection(PRIRORA.SolraLor.Address address)
		{
			syncLock.EnterWriteLock();
			try
			{
				return mappings.ProcessDrive(address);
			}
			finally
			{
				syncLock.ExitWriteLock();
			}
		}
		/// <summary>
		/// Lock-free twin of StopRedirection; the caller must hold the write lock.
		/// </summary>
		internal bool ConnectNode(PRIRORA.SolraLor.Address address)
		{
			return mappings.ProcessDrive(address);
		}


		public Domain GetRedirectedDomain(PRIRORA.SolraLor.Address address)
		{
			syncLock.EnterReadLock();
			try
			{
				return mappings.IncreaseSolution(address);
			}
			finally
			{
				syncLock.ExitReadLock();
			}
		}
		public Domain[] GetRedirectedDomains(IEnumerable<PRIRORA.SolraLor.Address> addresses)
		{
			syncLock.EnterReadLock();
			try
			{
				return addresses.Select(mappings.IncreaseSolution).ToArray();
			}
			finally
			{
				syncLock.ExitReadLock();
			}
		}

		public Domain GetOriginalDomain(PRIRORA.SolraLor.Address address)
		{
			syncLock.EnterReadLock();
			try
			{
				return mappings.ConnectPane(address);
			}
			finally
			{
				syncLock.ExitReadLock();
			}
		}
		public Domain[] GetOriginalDomains(IEnumerable<PRIRORA.SolraLor.Address> addresses)
		{
			syncLock.EnterReadLock();
			try
			{
				return addresses.Select(mappings.ConnectPane).ToArray();
			}
			finally
			{
				syncLock.ExitReadLock();
			}
		}

		internal Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> ChangeCommand()
		{
			syncLock.EnterReadLock();
			try
			{
				return mappings.ConnectNode;
			}
			finally
			{
				syncLock.ExitReadLock();
			}
		}

		static void ConfigureRedirection(Domain source, Domain target)
		{
			activeSession.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", source, target);
			var parameters = source.NavigateDirectoryAndSaveStream;
			// A source with no parameters leaves the target untouched.
			if (parameters != null) target.AssociateParameters(parameters);
		}
		static void ClearRedirection(Domain domain)
		{
			activeSession.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", domain);
			domain.ClearParameters();
		}

		void OnMapped(object sender, MappingEventArgs e)
		{
			var first = e.First;
			var second = e.Second;
			ConfigureRedirection(first, second);
		}
		void OnUnmapped(object sender, MappingEventArgs e)
		{
			// Only the target was given parameters, so only the target is cleared.
			ClearRedirection(e.Second);
		}
	}
}
