using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Snapshotting;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Deregister all remote devices that aren't online.
    /// </summary>
    [Export(typeof(SnapshottingCommand))]
    internal sealed class DeregisterClientCommand : SnapshottingCommand
    {
        /// <summary>
        /// The snapshotter.
        /// </summary>
        private readonly Snapshotter snapshotter;

        /// <summary>
        /// The domains.
        /// </summary>
        private readonly DomainsManager domains;

        /// <summary>
        /// The local host provider.
        /// </summary>
        private readonly IProvidesLocalHost localHostProvider;

        /// <summary>
        /// The logicals host provider.
        /// </summary>
        private readonly IProvidesLogicalsHost logicalsHostProvider;

        /// <summary>
        /// This constant is the switch's long name and is also used as the key for the presence
        /// check.
        /// </summary>
        private const string AllDevicesArgument = "All devices";

        /// <summary>
        /// Initializes a new instance of the <see cref="DeregisterClientCommand" /> class.
        /// </summary>
        /// <param name="snapshotter">The snapshotter.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="localHostProvider">The local host provider.</param>
        /// <param name="logicalsHostProvider">The logicals host provider.</param>
        [ImportingConstructor]
        public DeregisterClientCommand(Snapshotter snapshotter, DomainsManager domains, IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider)
        {
            this.snapshotter = snapshotter;
            this.domains = domains;
            this.localHostProvider = localHostProvider;
            this.logicalsHostProvider = logicalsHostProvider;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("ClearPhysicalDevices", "Clears remote devices that are offline or in an unknown net state.", Execute,
                               new SwitchArgument('a', AllDevicesArgument, "Clears online devices too"));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            bool clearOnlineDevices = args.ArgumentIsPresent(AllDevicesArgument);
            // Deregistration runs immediately and without confirmation. It may be given an empty
            // array when nothing matches.
            domains.Deregister(GetAddressesToClear(clearOnlineDevices));
        }

        private Address[] GetAddressesToClear(bool includeOnline)
        {
            Func<Host, bool> filter;
            // By default every remote host not reported as Online is cleared; the local and
            // logicals hosts are never cleared.
            if (!includeOnline)
                filter = h => IsRemoteDevice(h) && h.NetStatus != NetworkStatus.Online;
            else
                filter = IsRemoteDevice;

            ulong version;
            // Addresses are taken from a single snapshot. The version is read but not used, so
            // hosts changing state after the snapshot are not considered.
            var snapshot = this.snapshotter.GetCurrentSnapshot(out version).NetTable;

            return snapshot.Hosts.Where(filter)
                                                      .Select(h => h.Address)
                                                      .ToArray();
        }

        private bool IsRemoteDevice(Host host)
        {
            // This uses reference inequality on Host unless Host overloads the operator.
            return host != localHostProvider.LocalHost && host != logicalsHostProvider.LogicalsHost;
        }
    }
}
