/*
 * Declares a snapshotable network root exposing the local host's ID and name and four
 * sub-managers.
 */
namespace PRIRORA.SolraLor {
	using Connections;
	using Domains;
	using Hosts;
	using Permissions;

	public interface IManagesNetwork : ISnapshotable<Snapshot>, IHasMutableData {
		
		HostID LocalID { get; }
		
		string LocalName { get; }
		
		IManagesDomains Domains { get; }
		
		IManagesPermissions Permissions { get; }
		
		IManagesConnections Connections { get; }
		
		IManagesHosts Hosts { get; }
	}
}
