/*
 * Assembles console command groups. ImageQueueSymbolSite creates a "Logicals" command level and
 * adds the BUILD, LIST and DESTROY commands to it, all sharing the registry passed in.
 * LineFactorySymbolSite offers a ClearPhysicalDevices command. It takes the current snapshot's
 * host table, picks hosts to drop and passes their addresses to the domains manager for
 * deregistration, never selecting the local or logicals host.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal class ImageQueueSymbolSite
    {
        /// <summary>
        /// The field is initialised before the constructor body runs, so the AddCmd calls there
        /// already have a level to add to.
        /// </summary>
        private readonly CmdLevel cmdLevel = new("Logicals", "Interact with logical devices.");

        internal ImageQueueSymbolSite(LogicalDevicesRegistry logicalDevicesRegistry, DomainsManager domainsManager,
                                      GlobalTagsRegistry     globalTagsRegistry)
        {
            var lb_BuildLogical   = new BuildLogicalCommand(logicalDevicesRegistry, domainsManager);
            var lb_ListLogical    = new ListLogicalsCommand(logicalDevicesRegistry, globalTagsRegistry);
            var lb_DestroyLogical = new DestroyLogicalCommand(logicalDevicesRegistry);

            // Cmd here is this class's own property, so these calls add to cmdLevel.
            Cmd.AddCmd(lb_BuildLogical.         BuildCmd);
            Cmd.AddCmd(lb_ListLogical.          ListCmd);
            Cmd.AddCmd(lb_DestroyLogical.       DestroyCmd);
        }

        internal CmdLevel Cmd => cmdLevel;
    }

    internal sealed class LineFactorySymbolSite
    {
        private readonly Snapshotter                    snapshotter;
        private readonly DomainsManager                 domainsManager;
        private readonly IProvidesLocalHost             localHostProvider;
        private readonly IProvidesLogicalsHost logicalsHostProvider;

        private const string AllDevicesArg = "All devices";

        public LineFactorySymbolSite(Snapshotter snapshotter, DomainsManager domainsManager,
                                     IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider)
        {
            this.snapshotter          = snapshotter;
            this.domainsManager       = domainsManager;
            this.localHostProvider    = localHostProvider;
            this.logicalsHostProvider = logicalsHostProvider;
        }

        public CmdBase DisposeFunction =>
            new Cmd("ClearPhysicalDevices",
                    "Clears remote devices that are offline or in an unknown net state.",
                    ClearPhysicalDevices,
                    new SwitchArgument('a', AllDevicesArg, "Clears online devices too"));


        private void ClearPhysicalDevices(UserArgumentValues args)
        {
            // The 'a' switch, registered under the name AllDevicesArg, widens the selection to
            // online hosts too.
            bool clearAllDevices = args.ArgumentIsPresent(AllDevicesArg);

            // An empty array is passed through when no host qualifies.
            domainsManager.Deregister(GetOffendingDevices(clearAllDevices));
        }

        /// <summary>
        /// Without the switch, any host not Online counts, except the local and logicals hosts.
        /// With the switch, every host except those two is taken regardless
        /// of status.
        /// </summary>
        private Address[] GetOffendingDevices(bool clearAllDevices)
        {
            Func<Host, bool> offendingDevicesChecker;

            if(!clearAllDevices)
                offendingDevicesChecker = h => h.NetStatus != NetworkStatus.Online && IsRemoteHost(h);
            else
                offendingDevicesChecker = IsRemoteHost;

            // A fresh snapshot is taken on every call, so the choice reflects host state at the
            // moment the command runs.
            return snapshotter.GetCurrentSnapshot(out _)
                       .NetTable.Hosts
                       .Where(offendingDevicesChecker)
                       .Select(h => h.Address)
                       .ToArray();
        }

        private bool IsRemoteHost(Host host)
        {
            // This is an identity comparison: a host object that is only equal to the local or
            // logicals host, and not the same instance, is treated as remote.
            return !ReferenceEquals(host, localHostProvider.LocalHost) &&
                   !ReferenceEquals(host, logicalsHostProvider.LogicalsHost);
        }
    }
}
