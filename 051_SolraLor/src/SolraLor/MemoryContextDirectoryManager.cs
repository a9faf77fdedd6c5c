/*
 * Provides the ClearPhysicalDevices command, which deregisters remote hosts from the domains
 * manager. It takes the host list from the snapshotter's current snapshot and filters it by
 * network status, depending on the switch. It passes the resulting addresses to
 * DomainsManager.Deregister in one call. The local host and the logicals host are never included.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;
using System.Linq;

namespace SolraLor {
    internal sealed class MemoryContextDirectoryManager {
        readonly Snapshotter snapshotter;
        readonly DomainsManager domainsManager;
        readonly IProvidesLocalHost localHostProvider;
        readonly IProvidesLogicalsHost logicalsHostProvider;


        public MemoryContextDirectoryManager(Snapshotter snapshotter, DomainsManager domainsManager, IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider) {
            this.snapshotter = snapshotter;
            this.domainsManager = domainsManager;
            this.localHostProvider = localHostProvider;
            this.logicalsHostProvider = logicalsHostProvider;
        }

        public CmdBase BatchBuildServer => new Cmd("ClearPhysicalDevices", "Clears remote devices that are offline or in an unknown net state.", ClearDevices,
            new SwitchArgument('a', AllDevicesArg, "Clears online devices too") );

        /// <summary>
        /// The same string names the switch when the command is declared and is the key checked in
        /// ClearDevices, so the two cannot drift apart.
        /// </summary>
        private const string AllDevicesArg = "All devices";

        void ClearDevices(UserArgumentValues args) {

            var removeAll = args.ArgumentIsPresent(AllDevicesArg);

            // Deregister is called even with an empty array, for example when every remote host is
            // Online and the switch is absent.
            domainsManager.Deregister(GetAddressesToClear(removeAll));
        }

        Address[] GetAddressesToClear(bool all) {
            // Without the switch, every host not Online is cleared, excluding the local and
            // logicals host; with it, every host except those two is cleared
            // regardless of status.
            System.Func<Host, bool> filter = all ? new System.Func<Host, bool>(IsRemoteHost) : h => IsRemoteHost(h) && h.NetStatus != NetworkStatus.Online;

            // Hosts come from a snapshot taken when the command runs; its id is discarded.
            return snapshotter.GetCurrentSnapshot(out ulong _, default).NetTable.Hosts
                .Where(filter)
                .Select(h => h.Address)
                .ToArray();
        }

        /// <summary>
        /// Uses != on Host, so this is reference comparison unless Host overloads the operator.
        /// </summary>
        bool IsRemoteHost(Host host) => host != localHostProvider.LocalHost && host != logicalsHostProvider.LogicalsHost;
    }
}
