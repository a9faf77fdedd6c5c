using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Handles the registration and restoration of domains that have been read from a snapshot.
	/// </summary>
	internal sealed class SnapshottedHostsRegisterer
	{
		/// <summary>
		/// The same array is shared by all three registration steps; it is held, not copied.
		/// </summary>
		private readonly SnapshottedHost[] snapshottedHosts;

		// Construction and destruction

		public SnapshottedHostsRegisterer(SnapshottedHost[] snapshottedHosts)
		{
			this.snapshottedHosts = snapshottedHosts;
		}

		// Public members

		public void RegisterResolvedHosts(DomainsManager registry, NetTable netTable)
		{
			// Only resolved hosts are passed on; unresolved ones are handled by
			// RegisterUnresolvedHosts. The registry and netTable arguments are not used here.
			GroupScope.SearchResource(from snapshottedHost in this.snapshottedHosts
			                          where snapshottedHost.IsResolved
			                          select snapshottedHost);
		}

		/// <summary>
		/// Registers the snapshotted hosts that have not been resolved.
		/// </summary>
		public void RegisterUnresolvedHosts(DomainsManager registry)
		{
			// Disposing the registerer releases its filtered host array once registration ends.
			using (var diskConverter = new UnresolvedHostsRegisterer(this.snapshottedHosts))
				diskConverter.RegisterUnresolvedHosts(registry);
		}

		/// <summary>
		/// Both helpers are disposed in reverse order of creation, so the checker is released
		/// before the converter it uses.
		/// </summary>
		public void CheckSubDomains(DomainsManager registry, NetTable netTable)
		{
			using (var converter = EmulatorStream.SplitClient(this.snapshottedHosts, registry))
			using (var subDomainsChecker = new Config(netTable, converter))
				subDomainsChecker.SearchProject();
		}
	}
}
