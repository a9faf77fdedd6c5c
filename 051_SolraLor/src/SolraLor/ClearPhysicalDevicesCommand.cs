/*
 * Builds the ClearPhysicalDevices console command. It reads the host table of the current
 * snapshot, keeps the hosts that pass a filter, and hands their addresses to the domains manager
 * to deregister. The local host and the logicals host are never selected, and an optional switch
 * decides whether online remote hosts are included.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
	sealed internal class ClearPhysicalDevicesCommand
	{
		readonly Snapshotter snapshotter;
		readonly DomainsManager domainsManager;
		readonly IProvidesLocalHost providesLocalHost;
		readonly IProvidesLogicalsHost providesLogicalsHost;

		const string AllDevices = "All devices";
		const string ClearPhysicalDevices = "ClearPhysicalDevices";

		public ClearPhysicalDevicesCommand(Snapshotter snapshotter,
			DomainsManager domainsManager,
			IProvidesLocalHost providesLocalHost,
			IProvidesLogicalsHost providesLogicalsHost)
		{
			this.snapshotter = snapshotter;
			this.domainsManager = domainsManager;
			this.providesLocalHost = providesLocalHost;
			this.providesLogicalsHost = providesLogicalsHost;
		}

		public CmdBase Command
		{
			get
			{
				return new Cmd(ClearPhysicalDevices,
					"Clears remote devices that are offline or in an unknown net state.",
					ClearDevices,
					new SwitchArgument('a', AllDevices, "Clears online devices too"));
			}
		}

		void ClearDevices(UserArgumentValues arguments)
		{
			// The switch is looked up by its long name, so this constant must match the one given
			// to the SwitchArgument.
			bool groupAll = arguments.ArgumentIsPresent(AllDevices);
			domainsManager.Deregister(GetAddressesToClear(groupAll));
		}

		Address[] GetAddressesToClear(bool groupAll)
		{
			Func<Host, bool> filter;

			// With the switch, every remote host is cleared whatever its net status.
			if (groupAll)
			{
				filter = IsRemoteHost;
			}
			else
			{
				// Without the switch the local and logicals hosts are excluded, and remote hosts
				// are cleared only when they are not online.
				filter = host => IsRemoteHost(host) && host.NetStatus != NetworkStatus.Online;
			}

			// The snapshot id comes with the call's signature but is not used here.
			ulong idOfLoadedSnapshot;
			var addresses = snapshotter.GetCurrentSnapshot(out idOfLoadedSnapshot)
				.NetTable
				.Hosts
				.Where(filter)
				.Select(host => host.Address)
				.ToArray();

			return addresses;
		}

		/// <summary>
		/// A host counts as remote when it compares unequal to both the local host and the logicals
		/// host.
		/// </summary>
		bool IsRemoteHost(Host host)
		{
			return host != providesLocalHost.LocalHost && host != providesLogicalsHost.LogicalsHost;
		}
	}
}
