using System;
using System.Threading;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
	/// <summary>
	/// Public entry points take the shared lock; the internal twins (ConnectNode, ChangeCommand) do
	/// not, so callers of those must already hold the write lock.
	/// </summary>
	sealed class PluginTokenSymbolSite : IRegistersAffinities
	{
		readonly DeviceTreeSymbolSite mappings;
		readonly ReaderWriterLockSlim syncLock;
		public PluginTokenSymbolSite(IContainsDomains domains, ReaderWriterLockSlim syncLock) : this(new DeviceTreeSymbolSite(domains), syncLock) { }
		/// <summary>
		/// Starts from a copy of the other site's pairs, so later changes here do not reach the
		/// other site and vice versa.
		/// </summary>
		public PluginTokenSymbolSite(IContainsDomains domains, ReaderWriterLockSlim syncLock, PluginTokenSymbolSite other) : this(new DeviceTreeSymbolSite(domains, other.mappings), syncLock) { }
		PluginTokenSymbolSite(DeviceTreeSymbolSite mappings, ReaderWriterLockSlim syncLock)
		{
			this.syncLock = syncLock;
			this.mappings = mappings;
			// Events from the mapping table are re-raised as this class's own events, with this
			// instance as sender.
			this.mappings.valuesPosition += OnMapped;
			this.mappings.firstPath += OnUnmapped;
		}

		bool IRegistersAffinities.Register(PRIRORA.SolraLor.Address address, PRIRORA.SolraLor.Address affinity)
		{
			this.syncLock.EnterWriteLock();
			try
			{
				return ConnectNode(address, affinity);
			}
			finally
			{
				this.syncLock.ExitWriteLock();
			}
		}
		internal bool ConnectNode(PRIRORA.SolraLor.Address address, PRIRORA.SolraLor.Address affinity)
		{
			return this.mappings.ChangeCommand(address, affinity);
		}

		bool IRegistersAffinities.Deregister(PRIRORA.SolraLor.Address address)
		{
			this.syncLock.EnterWriteLock();
			try
			{
				return ChangeCommand(address);
			}
			finally
			{
				this.syncLock.ExitWriteLock();
			}
		}
		internal bool ChangeCommand(PRIRORA.SolraLor.Address address)
		{
			return this.mappings.ProcessDrive(address);
		}
		/// <summary>
		/// Returns the partner of the address in either direction, or null when the address is not
		/// paired; the address's own domain is never returned.
		/// </summary>
		public Domain Lookup(PRIRORA.SolraLor.Address address)
		{
			syncLock.EnterReadLock();
			try
			{
				var domain = mappings.IncreaseSolution(address);
				if (domain != null && domain.Address != address)
				{
					return domain;
				}

				domain = mappings.ConnectPane(address);
				if (domain != null && domain.Address != address)
				{
					return domain;
				}

				return null;
			}
			finally
			{
				syncLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Reads under the read lock, like Lookup.
		/// </summary>
		public System.Collections.Generic.Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> GetRegisteredPairs()
		{
			syncLock.EnterReadLock();
			try
			{
				return mappings.ReduceAction();
			}
			finally
			{
				syncLock.ExitReadLock();
			}
		}

		public event EventHandler<MappingEventArgs> RegisteredAffinity;
		void OnRegisteredAffinity(MappingEventArgs e)
		{
			var handler = RegisteredAffinity;
			if (handler != null) handler(this, e);
		}

		public event EventHandler<MappingEventArgs> DeregisteredAffinity;
		void OnDeregisteredAffinity(MappingEventArgs e)
		{
			var handler = DeregisteredAffinity;
			if (handler != null) handler(this, e);
		}

		void OnMapped(object sender, MappingEventArgs e)
		{
			OnRegisteredAffinity(e);
		}
		void OnUnmapped(object sender, MappingEventArgs e)
		{
			OnDeregisteredAffinity(e);
		}
	}
}
