/*
 * Removes from the domains manager every host in the current snapshot's net table that is neither
 * the local host nor the logicals host. By default it removes only those hosts whose net status is
 * not Online, and the "a" switch extends this to online hosts as well. The Command property builds
 * the command that routes user input to ClearPhysicalDevices. That method picks a filter in
 * GetAddressesToClear and passes the resulting addresses to Deregister in one call.
 */
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class ClearPhysicalDevicesCommand
    {
        #region Members

        private readonly Snapshotter snapshotter;
        private readonly DomainsManager domainsManager;
        private readonly IProvidesLocalHost localHostProvider;
        private readonly IProvidesLogicalsHost logicalsHostProvider;

        #endregion

        #region Constructor

        public ClearPhysicalDevicesCommand
        (
            Snapshotter snapshotter,
            DomainsManager domainsManager,
            IProvidesLocalHost proHost,
            IProvidesLogicalsHost logicalsHost
        )
        {
            this.snapshotter = snapshotter;
            this.domainsManager = domainsManager;
            localHostProvider = proHost;
            logicalsHostProvider = logicalsHost;
        }

        #endregion

        #region Public

        /// <summary>
        /// The switch's long name also serves as the key that ClearPhysicalDevices looks up, so
        /// both uses must stay identical.
        /// </summary>
        private const string allDevicesSwitch = "All devices";

        public CmdBase Command =>
            new Cmd("ClearPhysicalDevices", "Clears remote devices that are offline or in an unknown net state.",
                ClearPhysicalDevices, new SwitchArgument('a', allDevicesSwitch, "Clears online devices too"));

        #endregion

        #region Methods

        private void ClearPhysicalDevices(UserArgumentValues args)
        {
            var clearOnline = args.ArgumentIsPresent(allDevicesSwitch);
            domainsManager.Deregister(GetAddressesToClear(clearOnline));
        }

        private Address[] GetAddressesToClear(bool clearOnline)
        {
            // Only satisfies the out parameter of GetCurrentSnapshot; the snapshot id is not used
            // afterwards.
            var usedSnapshotId = (ulong)0;
            System.Func<Host, bool> shouldInvalidate;  // Func set at runtime
            if (!clearOnline)
            {
                // Any status other than Online qualifies, so a remote host in an unknown net state
                // is selected along with offline ones.
                shouldInvalidate = (currSh) => IsRemoteHost(currSh) && currSh.NetStatus != NetworkStatus.Online; 
            }
            else
            {
                shouldInvalidate = IsRemoteHost;
            }
            // For hosts local, logicals, remote A (Online) and remote B (offline), the default
            // filter yields [B] and the switch yields [A, B]. ToArray enumerates the whole
            // selection before Deregister is called.
            return snapshotter.GetCurrentSnapshot(out usedSnapshotId).NetTable.Hosts.Where(shouldInvalidate).Select((currHost) => currHost.Address).ToArray();
        }

        private bool IsRemoteHost(Host host)
        {
            return host != localHostProvider.LocalHost &&
                   host != logicalsHostProvider.LogicalsHost;
        }

        #endregion
    }
}
