/*
 * Defines the ClearPhysicalDevices command, which deregisters host addresses from the domains
 * manager. The candidate hosts come from the net table of the snapshotter's current snapshot. The
 * local host and the logicals host are always excluded. The optional switch decides whether online
 * hosts are cleared as well. The selected addresses are collected into an array and passed to
 * DomainsManager.Deregister in one call.
 */
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal sealed class RegistryProviderConditionSet
    {
        private readonly Snapshotter snapshotter;
        private readonly DomainsManager domainsManager;
        private readonly IProvidesLocalHost localHostProvider;
        private readonly IProvidesLogicalsHost logicalsHostProvider;
        /// <summary>
        /// This string is the name of the switch declared with short form 'a', and
        /// ArgumentIsPresent looks it up by the same string.
        /// </summary>
        private const string AllDevicesSwitch = "All devices";
        public RegistryProviderConditionSet(Snapshotter snapshotter, DomainsManager domainsManager, IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider)
        {
            this.snapshotter = snapshotter;
            this.domainsManager = domainsManager;
            this.localHostProvider = localHostProvider;
            this.logicalsHostProvider = logicalsHostProvider;
        }

        public CmdBase GenerateToolbar
        {
            get
            {
                return new Cmd("ClearPhysicalDevices", "Clears remote devices that are offline or in an unknown net state.", ClearPhysicalDevices, 
                               new SwitchArgument('a', RegistryProviderConditionSet.AllDevicesSwitch, "Clears online devices too"));
            }
        }

        private void ClearPhysicalDevices(UserArgumentValues args)
        {
            // Without the switch this is false, so only hosts that are not Online are chosen.
            bool includedToo = args.ArgumentIsPresent(AllDevicesSwitch);
            // If no host matches, an empty array is passed to Deregister.
            domainsManager.Deregister(GetHostAddressesToClear(includedToo));
        }

        private Address[] GetHostAddressesToClear(bool includeOnline)
        {
            // Without the switch, every remote host not online is cleared. With it, every host is
            // cleared except the local host and the logicals host.
            var offlineOnly = !includeOnline ? (System.Func<Host, bool>)(host => host != this.localHostProvider.LocalHost && host != logicalsHostProvider.LogicalsHost && host.NetStatus != NetworkStatus.Online) : (Host host) => host != this.localHostProvider.LocalHost && host != logicalsHostProvider.LogicalsHost;
            // The snapshot id is discarded because only the host list is needed.
            return this.snapshotter.GetCurrentSnapshot(out ulong _).NetTable.Hosts.Where(offlineOnly).Select(host => host.Address).ToArray();
        }
    }
}
