using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// Class FileDesignerDriveConverter.
    /// </summary>
    internal sealed class FileDesignerDriveConverter
    {
        /// <summary>
        /// The snapshotter
        /// </summary>
        private readonly Snapshotter _snapshotter;
        /// <summary>
        /// The device manager
        /// </summary>
        private readonly DomainsManager _domainsManager;
        /// <summary>
        /// The net table provider
        /// </summary>
        private readonly IProvidesLocalHost _netTableProvider;
        /// <summary>
        /// The devices host provider
        /// </summary>
        private readonly IProvidesLogicalsHost _devicesHostProvider;
        /// <summary>
        /// The argument name
        /// </summary>
        private const string argName = "All devices";

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDesignerDriveConverter"/> class.
        /// </summary>
        /// <param name="snapshotter">The snapshotter.</param>
        /// <param name="domainsManager">The device manager.</param>
        /// <param name="netTableProvider">The net table provider.</param>
        /// <param name="devicesHostProvider">The devices host provider.</param>
        public FileDesignerDriveConverter(Snapshotter snapshotter, DomainsManager domainsManager,
            IProvidesLocalHost netTableProvider, IProvidesLogicalsHost devicesHostProvider)
        {
            _snapshotter = snapshotter;
            _domainsManager = domainsManager;
            _netTableProvider = netTableProvider;
            _devicesHostProvider = devicesHostProvider;
        }

        /// <summary>
        /// Gets the cm.
        /// </summary>
        /// <value>The cm.</value>
        public CmdBase DisposeGroup
        {
            get
            {
                return new Cmd("ClearPhysicalDevices", "Clears remote devices that are offline or in an unknown net state.",
                    ClearPhysicalDevices,
                    new SwitchArgument('a', argName, "Clears online devices too"));
            }
        }

        /// <summary>
        /// Clears the physical devices with arguments.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        private void ClearPhysicalDevices(UserArgumentValues arguments)
        {
            // The switch is looked up by its long name, so argName must match the name given to
            // the SwitchArgument.
            bool clearOnlineDevices = arguments.ArgumentIsPresent(argName);
            _domainsManager.Deregister(GetHostsToClear(clearOnlineDevices));
        }

        /// <summary>
        /// Gets the hosts to clear.
        /// </summary>
        /// <param name="includeOnline">if set to <c>true</c> [include online].</param>
        /// <returns>Address[].</returns>
        private Address[] GetHostsToClear(bool includeOnline)
        {
            // By default only hosts that are not Online are selected, so offline and unknown-state
            // hosts are cleared.
            Func<Host, bool> predicate = (host => IncludingPredicate(host) && host.NetStatus != NetworkStatus.Online);

            if (includeOnline)
            {
                // With the switch, online hosts are cleared too, but the local host and the
                // logicals host are always kept.
                predicate = IncludingPredicate;
            }

            ulong snapShotUniqueID;

            // The snapshot ID is required by the call but not used here; hosts are read from the
            // current snapshot's net table.
            var hostsToClear = from device in _snapshotter.GetCurrentSnapshot(out snapShotUniqueID).NetTable.Hosts
                               where predicate(device)
                               select device.Address;

            // Materialised before deregistering so the query is not re-run against a net table
            // that deregistration changes.
            return hostsToClear.ToArray();
        }

        /// <summary>
        /// Selects every host except the local host and the logicals host.
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns><c>true</c> if the host is to be cleared, <c>false</c> otherwise.</returns>
        private bool IncludingPredicate(Host arg)
        {
            // Reference comparison: only the exact host instances held by the providers are
            // spared, not equal copies.
            return !ReferenceEquals(arg, _netTableProvider.LocalHost) && !ReferenceEquals(arg, _devicesHostProvider.LogicalsHost);
        }

    }
}
