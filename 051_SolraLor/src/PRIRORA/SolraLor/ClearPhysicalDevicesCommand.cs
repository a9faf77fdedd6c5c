/*
 * Provides a ClearPhysicalDevices console command that deregisters hosts from the domains map,
 * using the current snapshot's net table. Execute reads the optional -a switch and
 * GetHostsFromSnapshot filters the snapshot's hosts. The addresses of the hosts that remain are
 * passed to DomainsManager.Deregister in a single call. IsRemoteHost drops the local host and the
 * logicals host, comparing each host against the two injected providers.
 */
namespace PRIRORA.SolraLor
{
    using System;
    using System.Linq;
    using CmdInterp;
    using Domains;
    using Snapshotting;
    using Utils;
    using Logicals;

    internal sealed class ClearPhysicalDevicesCommand
    {
        private readonly Snapshotter _snapshotter;
        private readonly DomainsManager _domainsMap;
        private readonly IProvidesLocalHost _localSite;
        private readonly IProvidesLogicalsHost _logicalsList;

        private const string AllDevicesArg = "All devices";

        public ClearPhysicalDevicesCommand(Snapshotter snapshotter, DomainsManager domainsMap, IProvidesLocalHost localSite, IProvidesLogicalsHost logicalsList)
        {
            _snapshotter = snapshotter;
            _domainsMap = domainsMap;
            _localSite = localSite;
            _logicalsList = logicalsList;
        }

        /// <summary>
        /// A new Cmd is built each time this property is read. The switch's long name doubles as
        /// the key that Execute checks with ArgumentIsPresent.
        /// </summary>
        public CmdBase Cmd { get {
            return new Cmd("ClearPhysicalDevices", "Clears remote devices that are offline or in an unknown net state.",
                Execute, new SwitchArgument('a', AllDevicesArg, "Clears online devices too"));

        }}

        private void Execute(UserArgumentValues prompts)
        {
            var clearAll = prompts.ArgumentIsPresent(AllDevicesArg);
            _domainsMap.Deregister(GetHostsFromSnapshot(clearAll));
        }

        private Address[] GetHostsFromSnapshot(bool clearAll)
        {
            // Without the switch, only remote hosts not Online are kept, never the local and
            // logicals hosts. With the switch, every host except those two
            // is kept, whatever its status.
            Func<Host, bool> keepFilter = clearAll ? (Func<Host, bool>) IsRemoteHost : h => IsRemoteHost(h) && h.NetStatus != NetworkStatus.Online;
            ulong sequenceNumber;
            // The out sequence number is required by the call but not used; only the net table's
            // hosts are read.
            var snapshot = _snapshotter.GetCurrentSnapshot(out sequenceNumber);
            return snapshot.NetTable.Hosts.Where(keepFilter).Select(h => h.Address).ToArray();
        }

        private bool IsRemoteHost(Host host)
        {
            // Both providers are queried on every call, so a changed local or logicals host is
            // honoured on the next run of the command.
            return host != _localSite.LocalHost && host != _logicalsList.LogicalsHost;
        }
    }
}
