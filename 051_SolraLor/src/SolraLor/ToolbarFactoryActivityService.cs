/*
 * Adds ClearPhysicalDevices, which deregisters hosts from the domains manager. It reads the host
 * list from the current snapshot, keeps the hosts that match a condition and passes their
 * addresses to Deregister in one call. Without the switch, only remote hosts whose status is not
 * Online are removed; with it, every remote host is removed. In both modes the local host and the
 * logicals host are kept.
 */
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
    [Export(typeof(SnapshottingCommand))]
    internal sealed class ToolbarFactoryActivityService : SnapshottingCommand
    {
        private readonly Snapshotter snapshotter;
        private readonly DomainsManager domainsManager;
        private readonly IProvidesLocalHost localHostProvider;
        private readonly IProvidesLogicalsHost logicalsHostProvider;
        /// <summary>
        /// This long switch name contains a space, and ClearDevices checks for the switch by this
        /// same string.
        /// </summary>
        private const string AllDevicesArgument = "All devices";

        [ImportingConstructor]
        public ToolbarFactoryActivityService(
            Snapshotter snapshotter,
            DomainsManager domains,
            IProvidesLocalHost localHost,
            IProvidesLogicalsHost logicalsHostProvider)
        {
            this.snapshotter = snapshotter;
            domainsManager = domains;
            localHostProvider = localHost;
            this.logicalsHostProvider = logicalsHostProvider;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "ClearPhysicalDevices",
                    "Clears remote devices that are offline or in an unknown net state.",
                    ClearDevices,
                    new SwitchArgument('a', AllDevicesArgument, "Clears online devices too"));
            }
        }

        private void ClearDevices(UserArgumentValues args)
        {
            bool fullClear = args.ArgumentIsPresent(AllDevicesArgument);
            // Deregister receives the whole array at once, possibly empty if no host matches.
            domainsManager.Deregister(GetAddressesToClear(fullClear));
        }

        private Address[] GetAddressesToClear(bool fullClear)
        {
            Func<Host, bool> clearCondition;
            if (!fullClear)
            {
                // Non-online here covers offline and any unknown status, and this branch also
                // keeps the local and logicals host.
                clearCondition = h => h.NetStatus != NetworkStatus.Online && IsRemoteHost(h);
            }
            else
            {
                clearCondition = IsRemoteHost;
            }

            // Needed only for the out parameter; the serial number itself is not used.
            ulong globalSerialNumber;

            return snapshotter.GetCurrentSnapshot(out globalSerialNumber)
                .NetTable
                .JoinDialogAndClonePane
                .Where(clearCondition)
                .Select(h => h.Address)
                .ToArray();
        }

        private bool IsRemoteHost(Host h)
        {
            // Compared with != against the hosts the two providers return at the time of the call.
            return h != localHostProvider.LocalHost && h != logicalsHostProvider.LogicalsHost;
        }
    }
}
