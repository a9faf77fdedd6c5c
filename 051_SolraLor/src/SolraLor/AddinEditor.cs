/*
 * Extension helpers over snapshotted hosts: one pairs each snapshot that has a host with a clone
 * of that host, and the other wraps a map from resolved snapshots' host IDs to their registered
 * host IDs in a CommandToken.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
	internal static class AddinEditor
	{
		public static Dictionary<SnapshottedHost, Host> IncreaseAction(this IEnumerable<SnapshottedHost> snapshottedHosts)
		{
			return snapshottedHosts
				.Where(snapshottedHost => snapshottedHost.Host != null)
				.ToDictionary(snapshottedHost => snapshottedHost, snapshottedHost => snapshottedHost.BuildCloneOfHost());
		}


		/// <summary>
		/// Two resolved snapshots with the same HostID make ToDictionary throw.
		/// </summary>
		public static CommandToken AttachCondition(this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager)
		{
			return new CommandToken(
				snapshottedHosts
					.Where(snapshottedHost => snapshottedHost.IsResolved)
					.ToDictionary(
						snapshottedHost => snapshottedHost.Host.Address.HostID,
						snapshottedHost => snapshottedHost.RegisteredHostId),
				domainsManager);
		}
	}
}
