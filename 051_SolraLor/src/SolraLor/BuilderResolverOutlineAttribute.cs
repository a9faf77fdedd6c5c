/*
 * Defines a "ClearPhysicalDevices" command that removes remote hosts from the domains manager. It
 * reads the host list from the snapshotter's current snapshot and skips the local host and the
 * logicals host. By default it keeps only hosts whose net status is not Online. With the -a switch
 * it keeps online hosts as well. The matching addresses go to DomainsManager.Deregister in a
 * single call.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;
using System.Linq;

namespace SolraLor
{
    internal sealed class BuilderResolverOutlineAttribute
    {
        private readonly Snapshotter snapshotter;
        private readonly DomainsManager domainsManager;
        private readonly IProvidesLocalHost localHostProvider;
        private readonly IProvidesLogicalsHost logicalsHostProvider;

        private const string AllDevicesArgument = "All devices";

        public BuilderResolverOutlineAttribute(Snapshotter snapshotter, DomainsManager domainsManager, IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider)
        {
            this.snapshotter = snapshotter;
            this.domainsManager = domainsManager;
            this.localHostProvider = localHostProvider;
            this.logicalsHostProvider = logicalsHostProvider;
        }

        /// <summary>
        /// Each read builds a new Cmd, bound to this instance's ClearPhysicalDevices handler.
        /// </summary>
        public CmdBase RegisterTreeNode =>
            new Cmd("ClearPhysicalDevices", "Clears remote devices that are offline or in an unknown net state.", ClearPhysicalDevices, new SwitchArgument('a', AllDevicesArgument, "Clears online devices too"));

        private void ClearPhysicalDevices(UserArgumentValues arguments)
        {
            // The switch is looked up by its long name, so this constant must match the one passed
            // to SwitchArgument.
            var includeOnline = arguments.ArgumentIsPresent(AllDevicesArgument);
            this.domainsManager.Deregister(GetAddressesToClear(includeOnline));
        }

        /// <summary>
        /// Example: the hosts are local, logicals, R1 (Online) and R2 (Offline). Without -a only
        /// R2's address is returned; with -a, R1 and R2 are returned.
        /// </summary>
        private Address[] GetAddressesToClear(bool includeOnline)
        {
            System.Func<Host, bool> function;
            if (includeOnline)
                function = IsRemoteHost;
            else
                function = host => IsRemoteHost(host) && host.NetStatus != NetworkStatus.Online;
            // Only the snapshot is needed, so the version number from the out parameter is
            // discarded.
            ulong _;
            return this.snapshotter.GetCurrentSnapshot(out _).NetTable.Hosts
                                     .Where(function)
                                     .Select(host => host.Address)
                                     .ToArray();
        }

        /// <summary>
        /// Reads both providers on every call, so it compares against whatever hosts they return at
        /// that moment.
        /// </summary>
        private bool IsRemoteHost(Host host)
        {
            return host != localHostProvider.LocalHost &&
                   host != logicalsHostProvider.LogicalsHost;
        }
    }
}
