using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// A command that clears remote devices that are not online (optionally, all of them).
    /// </summary>
    internal sealed class DirectoryResolverPluginEventArgs
    {
        /// <summary>
        /// Hosts are read from the current snapshot's net table, so the cleared set reflects that
        /// snapshot, not a live query.
        /// </summary>
        private readonly Snapshotter snapshotter;
        private readonly DomainsManager domainsManager;
        private readonly IProvidesLocalHost localHostProvider;
        private readonly IProvidesLogicalsHost logicalsHostProvider;
        /// <summary>
        /// Presence of this switch, not a value, selects clearing every remote host.
        /// </summary>
        private const string AllDevicesArgument = "All devices";

        public DirectoryResolverPluginEventArgs(Snapshotter snapshotter, DomainsManager domainsManager, IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider)
        {
            this.snapshotter = snapshotter;
            this.domainsManager = domainsManager;
            this.localHostProvider = localHostProvider;
            this.logicalsHostProvider = logicalsHostProvider;
        }

        public CmdBase CopyActivity
        {
            get
            {
                return new Cmd
                (
                    "ClearPhysicalDevices",
                    "Clears remote devices that are offline or in an unknown net state.",
                    ClearPhysicalDevices,
                    new SwitchArgument('a', AllDevicesArgument, "Clears online devices too")
                );
            }
        }

        private void ClearPhysicalDevices(UserArgumentValues values)
        {
            bool allDevices = values.ArgumentIsPresent(AllDevicesArgument);
            domainsManager.Deregister(GetAddressesToClear(allDevices));
        }

        /// <summary>
        /// Default mode takes every remote host that is not Online, including unknown states; the
        /// local and logicals hosts are never taken. With the switch, every host other than those
        /// two is taken regardless of status.
        /// </summary>
        private Address[] GetAddressesToClear(bool allDevices)
        {
            Func<Host, bool> filter;
            if (!allDevices)
            {
                filter = host => IsRemoteHost(host) && host.NetStatus != NetworkStatus.Online;
            } else
            {
                filter = new Func<Host, bool>(IsRemoteHost);
            }
            Func<Host, bool> predicate = filter;
            ulong currentSnapshot;
            // The snapshot version output is required by the call but unused.
            return snapshotter.GetCurrentSnapshot(out currentSnapshot, null).NetTable.Hosts.Where(predicate).Select(host => host.Address).ToArray();
        }

        /// <summary>
        /// Compares by reference, so an equal but separate host object counts as remote.
        /// </summary>
        private bool IsRemoteHost(Host host) => (object)host != (object)localHostProvider.LocalHost && !((object)host == (object)logicalsHostProvider.LogicalsHost);
    }
}
