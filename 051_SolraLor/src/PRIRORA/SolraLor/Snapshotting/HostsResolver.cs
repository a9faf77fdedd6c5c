/*
 * Matches each host recorded in a snapshot's net table to a host that is currently registered,
 * then translates snapshot host IDs and addresses into registered ones. ResolveHostsInSnapshot
 * wraps every snapshot host in a SnapshottedHost and runs three passes in a fixed order: by device
 * ID, by aliases, then by substitution. Each later pass only visits hosts whose IsResolved is
 * still false. Substitution first looks the host up by name and then falls back to any registered
 * host of the same classification. During substitution a shared set of claimed device IDs keeps a
 * device that is already taken from being handed out again. GetRegisteredAddress and
 * GetRegisteredHostId use the resolved array afterwards to map snapshot IDs through device IDs
 * onto registered IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Diagnostics;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
namespace PRIRORA.SolraLor.Snapshotting
{
	public sealed class HostsResolver : Singleton<HostsResolver>
	{
		#region Utility

		/// <summary>
		/// This shares NetManager's trace source, so every resolution decision below is logged
		/// alongside the network manager's own events.
		/// </summary>
		internal static readonly SeverityTraceSource TraceSource =
			NetManager.s_traceSource;

		#endregion


		/// <summary>
		/// This is read through CoreComponentsImporter on every access rather than cached, so each
		/// lookup sees whichever table is currently provided.
		/// </summary>
		private NetTable RegisteredNetTable
		{
			get { return CoreComponentsImporter.NetTableProvider.NetTable; }
		}


		private HostsManager RegisteredHostsManager
		{
			get { return CoreComponentsImporter.HostsManager; }
		}


		/// <summary>
		/// The returned array follows the order of snapshot.NetTable.Hosts. The pass order matters:
		/// alias and substitution matching never override a device-ID match, because they skip
		/// hosts that are already resolved.
		/// </summary>
		public SnapshottedHost[] ResolveHostsInSnapshot(Snapshot snapshot)
		{
			SnapshottedHost[] snapshottedHosts = snapshot.NetTable.Hosts.Select(
				host => new SnapshottedHost {Host = host}).ToArray();

			// This calls SetRegisteredHost for every host, even when the lookup produced null.
			ResolveByDeviceIds(snapshottedHosts);
			ResolveByAliases(snapshottedHosts);
			ResolveBySubstitution(snapshottedHosts);

			return snapshottedHosts;
		}


		/// <summary>
		/// The device ID is turned into a registered HostID through the HostsManager, and that ID
		/// is then looked up as a domain in the registered net table. Because of the `as` cast, a
		/// domain that is not a Host gives null, and that null is passed to SetRegisteredHost
		/// unchanged.
		/// </summary>
		private void ResolveByDeviceIds(
			IEnumerable<SnapshottedHost> snapshottedHosts)
		{
			// Start by testing whether DeviceIDs of snapshotted
			// hosts match the DeviceIDs of registered Hosts.
			foreach (SnapshottedHost snapshottedHost in snapshottedHosts)
			{
				HostID registeredHostId = RegisteredHostsManager.GetHostId(
					snapshottedHost.Host.DeviceID);

				DeviceID snapshottedDeviceId = snapshottedHost.Host.DeviceID;

				// If Host is non-null we have found a match.
				Host registeredHost =
					RegisteredNetTable.GetDomain(
						new Address(registeredHostId)) as Host;

				TraceSource.TraceEvent(
					TraceEventType.Information,
					0,
					"Resolved {0} to {1} by device ID {2}",
					snapshottedHost.Host,
					registeredHost,
					snapshottedDeviceId);

				snapshottedHost.SetRegisteredHost(
					registeredHost);
			}
		}


		/// <summary>
		/// Hosts left unresolved here fall through to ResolveBySubstitution.
		/// </summary>
		private void ResolveByAliases(
			IEnumerable<SnapshottedHost> snapshottedHostsToResolve)
		{
			foreach (SnapshottedHost snapshottedHost in
				snapshottedHostsToResolve.Where(
					snapshottedHost => !snapshottedHost.IsResolved))
			{
				TraceSource.TraceEvent(
					TraceEventType.Information,
					0,
					"Finding alias of {0} for \"{1}\"",
					snapshottedHost.Host.DeviceID,
					snapshottedHost.Host);

				// The query is lazy, so FirstOrDefault stops at the first usable alias. For
				// example, with aliases [A, B], if A's device maps to HostID.Default it is
				// skipped; if B maps to a registered Host, B's host is used and any later aliases
				// are never looked up.
				Host registeredHost = snapshottedHost.Host.Aliases.Select(
					alias => GetAliasHostId(alias)).Where(
						hostId => hostId != HostID.Default).Select(
							hostId => GetRegisteredHost(hostId)).Where(
								host => host != null).FirstOrDefault();

				if (registeredHost != null)
				{
					TraceSource.TraceEvent(
						TraceEventType.Information,
						0,
						"Using aliased device with DeviceID {0} in place"
						+ " of \"{1}\"",
						registeredHost.DeviceID,
						snapshottedHost.Host);

					snapshottedHost.SetRegisteredHost(registeredHost);
				}
			}
		}


		/// <summary>
		/// The exclusion set starts with the registered device IDs of hosts resolved by the first
		/// two passes. Because the Where filters are re-evaluated lazily, a host substituted by
		/// name is already resolved and is not visited by the classification loop.
		/// </summary>
		private void ResolveBySubstitution(SnapshottedHost[] snapshottedHosts)
		{
			// Create a HashSet of the DeviceIDs of snapshot
			// hosts that have been resolved already.
			HashSet<DeviceID> excludedDeviceIds = new HashSet<DeviceID>(
				snapshottedHosts.Where(
					snapshottedHost => snapshottedHost.IsResolved).Select(
						snapshottedHost => snapshottedHost.RegisteredDeviceId));

			// Now, iterate over all snapshotted hosts that have not been
			// resolved. Use lexical substitution to see if we can't
			// substitute them with another host that is currently
			// registered.
			foreach (SnapshottedHost snapshottedHostToSubstitute in
				snapshottedHosts.Where(
					snapshottedHost => !snapshottedHost.IsResolved))
			{
				// A successful name match claims its registered device, so the same device cannot
				// be given to a second snapshot host later in either loop.
				if (TrySubstitute(snapshottedHostToSubstitute,
						excludedDeviceIds, FindSubstitutesByName))
				{
					excludedDeviceIds.Add(snapshottedHostToSubstitute.RegisteredDeviceId);
				}
			}

			// We also want to perform a wider search for the hosts
			// that are still unresolved.
			foreach (SnapshottedHost snapshottedHostToSubstitute in
				snapshottedHosts.Where(
					snapshottedHost => !snapshottedHost.IsResolved))
			{
				// Devices claimed here are added to the exclusion set, so two unresolved hosts
				// of one class cannot both be given the same registered host.
				if (!TrySubstitute(snapshottedHostToSubstitute, excludedDeviceIds,
						FindSubstitutesByClassification))
				{
					// This is reached only when no registered host of the same classification is
					// left outside the exclusion set, so the host stays unresolved.
					TraceSource.TraceEvent(
						TraceEventType.Information,
						0,
						"No alias for \"{0}\"",
						snapshottedHostToSubstitute.Host);
				}
				else
				{
					excludedDeviceIds.Add(snapshottedHostToSubstitute.RegisteredDeviceId);
				}
			}
		}


		/// <summary>
		/// The finder returns candidate HostIDs, and a null or empty result counts as failure. Only
		/// the first candidate is used. IsNewAlias is set to true, and RegisteredHostUpdater later
		/// reads it to add the snapshot host's own device ID to the registered host's aliases.
		/// </summary>
		private bool TrySubstitute(
			SnapshottedHost snapshottedHostToSubstitute,
			HashSet<DeviceID> excludedDeviceIds,
			Func<SnapshottedHost, HashSet<DeviceID>, HostID[]> finder)
		{
			HostID[] replacementHostIds = finder(
				snapshottedHostToSubstitute,
				excludedDeviceIds);

			if (replacementHostIds == null || replacementHostIds.Length == 0)
			{
				return false;
			}

			// The `as` cast yields null if the domain at that address is not a Host.
			Host newRegisteredHost = RegisteredNetTable.GetDomain(
				new Address(replacementHostIds[0])) as Host;

			snapshottedHostToSubstitute.SetRegisteredHost(
				newRegisteredHost);

			snapshottedHostToSubstitute.IsNewAlias = true;

			TraceSource.TraceEvent(
				TraceEventType.Information,
				0,
				"Aliasing snapshotted host \"{0}\" with registered HostID {1}",
				snapshottedHostToSubstitute.Host,
				replacementHostIds[0]);

			return true;
		}


		/// <summary>
		/// This returns an array holding a single HostID, or null. A registered host found by the
		/// snapshot host's name is accepted only if its classification equals the snapshot host's
		/// and its device ID is not in the exclusion set.
		/// </summary>
		private HostID[] FindSubstitutesByName(
			SnapshottedHost snapshottedHostToSubstitute,
			HashSet<DeviceID> excludedDeviceIds)
		{
			PriroraAssert.Assert(snapshottedHostToSubstitute != null);
			PriroraAssert.Assert(excludedDeviceIds != null);

			TraceSource.TraceEvent(
				TraceEventType.Start,
				0,
				"Find substitutes for \"{0}\"",
				snapshottedHostToSubstitute);

			// The finally block pairs the Stop event with the Start event on every early return
			// and on any exception.
			try
			{
				// Look up the host in the entire table, and see
				// what happens.
				Address registeredAddress = RegisteredNetTable.Resolve(
					snapshottedHostToSubstitute.Host.Name,
					Address.FullyMasked);

				// A fully masked result from Resolve means the name matched nothing in the
				// registered table.
				if (!registeredAddress.IsFullyMasked)
				{
					HostID previouslyRegisteredId = registeredAddress.HostID;

					Classification registeredClassification =
						RegisteredHostsManager.GetClassification(
						previouslyRegisteredId);

					if (!registeredClassification.Equals(snapshottedHostToSubstitute.Host.Classification))
					{
						TraceSource.TraceEvent(
							TraceEventType.Information,
							0,
							"Rejecting HostId {0} as substitute for \"{1}\" because its"
							+ " classification ({2}) does not match",
							previouslyRegisteredId,
							snapshottedHostToSubstitute,
							registeredClassification);
					}
					else
					{
						// The device ID is taken from the NetTable, not from the HostsManager used
						// for the classification check.
						DeviceID registeredDeviceId = RegisteredNetTable.GetDeviceId(
							previouslyRegisteredId);

						if (excludedDeviceIds.Contains(registeredDeviceId))
						{
							// This substitute has been previously resolved, so
							// we cannot use it for this one.
							TraceSource.TraceEvent(
								TraceEventType.Information,
								0,
								"Rejecting HostId {0} as substitute for \"{1}\" because its"
								+ " DeviceId ({2}) has been flagged as excluded",
								previouslyRegisteredId,
								snapshottedHostToSubstitute,
								registeredDeviceId);
						}
						else
						{
							TraceSource.TraceEvent(
								TraceEventType.Information,
								0,
								"Found substitute HostId {0} in table for \"{1}\"",
								previouslyRegisteredId,
								snapshottedHostToSubstitute);

							return new HostID[] {previouslyRegisteredId};
						}
					}
				}

				return null;
			}
			finally
			{
				TraceSource.TraceEvent(
					TraceEventType.Stop,
					0,
					"Find substitutes for \"{0}\"",
					snapshottedHostToSubstitute);
			}
		}


		/// <summary>
		/// This returns every registered host, in table order, whose classification equals the
		/// snapshot host's and whose device is not excluded. It returns an empty array rather than
		/// null when nothing qualifies, and TrySubstitute takes the first entry.
		/// </summary>
		private HostID[] FindSubstitutesByClassification(
			SnapshottedHost snapshottedHostToSubstitute,
			HashSet<DeviceID> excludedDeviceIds)
		{
			PriroraAssert.Assert(snapshottedHostToSubstitute != null);
			PriroraAssert.Assert(excludedDeviceIds != null);

			TraceSource.TraceEvent(
				TraceEventType.Start,
				0,
				"Find substitutes for \"{0}\"",
				snapshottedHostToSubstitute);

			try
			{
				// Currently we are only looking for the direct host.
				// We could use a domain-level search, if need be.
				// However, this would add considerable complexity
				// to maintaining consistency when pulling and pushing
				// Plugins.

				Host[] substituteHosts = RegisteredNetTable.Hosts.Where(
					registeredHost => !excludedDeviceIds.Contains(registeredHost.DeviceID)).Where(
						registeredHost => registeredHost.Classification.Equals(
							snapshottedHostToSubstitute.Host.Classification)).ToArray();

				if (substituteHosts.Length > 0)
				{
					TraceSource.TraceEvent(
						TraceEventType.Information,
						0,
						"Found the following potential substitutes for"
						+ " \"{0}\": {1}",
						snapshottedHostToSubstitute,
						substituteHosts.AsString(false, true));
				}
				else
				{
					TraceSource.TraceEvent(
						TraceEventType.Information,
						0,
						"Failed to find any substitutes for \"{0}\"",
						snapshottedHostToSubstitute);
				}

				return substituteHosts.Select(
					registeredHost => registeredHost.Address.HostID).ToArray();
			}
			finally
			{
				TraceSource.TraceEvent(
					TraceEventType.Stop,
					0,
					"Find substitutes for \"{0}\"",
					snapshottedHostToSubstitute);
			}
		}


		/// <summary>
		/// Both methods assert that the sequence and all of its elements are non-null. The snapshot
		/// host ID in the address is replaced by its registered counterpart, and the result is then
		/// superimposed on the original address.
		/// </summary>
		public Address GetRegisteredAddress(
			IEnumerable<SnapshottedHost> snapshottedHosts,
			Address address)
		{
			PriroraAssert.Assert(
				snapshottedHosts != null &&
					PriroraAssert.ForAll(snapshottedHosts,
						snapshottedHost => snapshottedHost != null));

			HostID registeredHostId = GetRegisteredHostId(
				snapshottedHosts,
				address.HostID);

			Address registeredAddress = new Address(registeredHostId);
			return registeredAddress.SuperimposeOn(address);
		}


		/// <summary>
		/// The snapshot HostID is first turned into a DeviceID through the snapshotted hosts, and
		/// that DeviceID is then looked up in the registered table.
		/// </summary>
		public HostID GetRegisteredHostId(
			IEnumerable<SnapshottedHost> snapshottedHosts,
			HostID hostId)
		{
			PriroraAssert.Assert(
				snapshottedHosts != null &&
					PriroraAssert.ForAll(snapshottedHosts,
						snapshottedHost => snapshottedHost != null));

			DeviceID deviceId = snapshottedHosts.FindDeviceId(hostId);
			return RegisteredNetTable.GetHostId(deviceId);
		}


		/// <summary>
		/// ResolveByAliases treats a result of HostID.Default as "alias not registered".
		/// </summary>
		private HostID GetAliasHostId(Alias alias)
		{
			return RegisteredNetTable.GetHostId(alias.DeviceId);
		}


		private Host GetRegisteredHost(HostID hostId)
		{
			return RegisteredNetTable.GetDomain(new Address(hostId)) as Host;
		}
	}
}
