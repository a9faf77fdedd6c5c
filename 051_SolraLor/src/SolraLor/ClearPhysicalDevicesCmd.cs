/*
 * Exposes a ClearPhysicalDevices command that deregisters remote hosts from the domains manager.
 * Hosts come from the current snapshot's network table, and the local and logicals hosts are
 * excluded. Without the 'a' switch, only hosts whose status is not Online are picked.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;
using System;
using System.Linq;

namespace SolraLor
{
	internal sealed class ClearPhysicalDevicesCmd
	{
		/// <summary>
		/// This text is both the switch's name and the key ArgumentIsPresent checks, so the two
		/// uses must stay identical.
		/// </summary>
		private const string ClearOnlineSwitch = "All devices";

		private readonly Snapshotter snapshotter;

		private readonly DomainsManager domainsManager;

		private readonly IProvidesLocalHost localHostProvider;

		private readonly IProvidesLogicalsHost logicalsHostProvider;

		public ClearPhysicalDevicesCmd(Snapshotter snapshotter, DomainsManager domainsManager, IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider)
		{
			this.snapshotter = snapshotter;
			this.domainsManager = domainsManager;
			this.localHostProvider = localHostProvider;
			this.logicalsHostProvider = logicalsHostProvider;
		}

		public CmdBase ClearPhysicalDevices => new Cmd("ClearPhysicalDevices", "Clears remote devices that are offline or in an unknown net state.", RunClearPhysicalDevices, new Argument[1]
		{
			new SwitchArgument('a', ClearOnlineSwitch, "Clears online devices too")
		});

		private void RunClearPhysicalDevices(UserArgumentValues userArgValues)
		{
			bool clearOnlineDevices = userArgValues.ArgumentIsPresent(ClearOnlineSwitch);
			// The chosen addresses go to Deregister in a single call, even when none were picked.
			domainsManager.Deregister(GetAddressesToClear(clearOnlineDevices));
		}

		private Address[] GetAddressesToClear(bool clearOnlineDevices)
		{
			Func<Host, bool> func;
			if (!clearOnlineDevices)
			{
				// Without the switch, every remote host that is not Online is cleared; the local
				// and logicals hosts are never cleared.
				func = (Host hl) => IsRemoteHost(hl) && hl.NetStatus != NetworkStatus.Online;
			}
			else
			{
				func = IsRemoteHost;
			}
			// The session id is discarded; only the snapshot's host table is read.
			return snapshotter.GetCurrentSnapshot(out var _).NetTable.Hosts.Where(func).Select((Host hl) => hl.Address).ToArray();
		}

		private bool IsRemoteHost(Host host)
		{
			// Reference comparison excludes only those exact host instances, not other hosts with
			// equal values.
			return !ReferenceEquals(host, localHostProvider.LocalHost) && !ReferenceEquals(host, logicalsHostProvider.LogicalsHost);
		}
	}
}
