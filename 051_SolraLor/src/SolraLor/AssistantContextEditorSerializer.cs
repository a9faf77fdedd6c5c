/*
 * Builds a console command that deregisters remote hosts from the domains manager, by default only
 * hosts that are not online. Running it reads the switch, takes the current snapshot's net table,
 * filters its hosts and passes all matching addresses to Deregister in a single call. The local
 * host and the logicals host are excluded in both modes by the shared remote-host test.
 */
namespace SolraLor
{
    using System;
    using System.Linq;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Logicals;
    using PRIRORA.SolraLor.Snapshotting;

    /// <summary>
    /// Provides commands for clearing remote devices, for example after reset or upgrade.
    /// </summary>
    internal sealed class AssistantContextEditorSerializer
    {
        private readonly Snapshotter snapshotter;
        private readonly DomainsManager domainsManager;
        private readonly IProvidesLocalHost localHostProvider;
        private readonly IProvidesLogicalsHost logicalsHostProvider;
        /// <summary>
        /// Long name of the switch; the same constant registers the switch and later checks for it,
        /// so the two always match.
        /// </summary>
        private const string AllDevicesArgument = "All devices";

        public AssistantContextEditorSerializer(
            Snapshotter snapshotter,
            DomainsManager domainsManager,
            IProvidesLocalHost localHostProvider,
            IProvidesLogicalsHost logicalsHostProvider)
        {
            this.snapshotter = snapshotter;
            this.domainsManager = domainsManager;
            this.localHostProvider = localHostProvider;
            this.logicalsHostProvider = logicalsHostProvider;
        }

        /// <summary>
        /// Gets the clear remote devices command.
        /// </summary>
        public CmdBase GenerateAssembly => new Cmd(
            "ClearPhysicalDevices",
            "Clears remote devices that are offline or in an unknown net state.",
            this.ClearPhysicalDevices,
            new SwitchArgument(
                'a',
                AllDevicesArgument,
                "Clears online devices too"));

        private void ClearPhysicalDevices(UserArgumentValues arguments)
        {
            bool includeOnline = arguments.ArgumentIsPresent(AllDevicesArgument);
            this.domainsManager.Deregister(this.GetAddressesToClear(includeOnline));
        }

        /// <summary>
        /// Example: with the local host, the logicals host, an online remote A and an offline
        /// remote B in the table, this returns [B] without the switch and [A, B] with it; an empty
        /// table yields an empty array.
        /// </summary>
        private Address[] GetAddressesToClear(bool includeOnline)
        {
            // Without the switch, every remote host that is not online is cleared. With the switch,
            // all hosts except the local and logicals hosts are cleared, whatever their status.
            Func<Host, bool> filter = includeOnline
                ? (Func<Host, bool>)this.IsRemoteHost
                : host => this.IsRemoteHost(host) && host.NetStatus != NetworkStatus.Online;

            var snapshot = this.snapshotter.GetCurrentSnapshot(out ulong _);

            return snapshot.NetTable.Hosts
                .Where(filter)
                .Select(host => host.Address)
                .ToArray();
        }

        private bool IsRemoteHost(Host host)
        {
            // Comparison is by reference, so only the exact instances returned by the two
            // providers are excluded; a separate host object with the same values counts as
            // remote.
            return !ReferenceEquals(host, this.localHostProvider.LocalHost)
                && !ReferenceEquals(host, this.logicalsHostProvider.LogicalsHost);
        }
    }

}
