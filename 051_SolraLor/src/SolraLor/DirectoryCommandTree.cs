/*
 * Provides the ClearPhysicalDevices command, which deregisters hosts from the domain directory,
 * taking the hosts from the current snapshot's net table. Without the -a switch, only hosts whose
 * net status is not Online are removed; with it, online hosts are removed too. In both cases the
 * local host and the logicals host are excluded through ShouldClear.
 */
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal sealed class DirectoryCommandTree
    {
        private readonly Snapshotter snapshotter;
        private readonly DomainsManager directory;
        private readonly IProvidesLocalHost localHost;
        private readonly IProvidesLogicalsHost logicalsHost;

        /// <summary>
        /// This string is both the switch name in the command definition and the key checked by
        /// ArgumentIsPresent, so the two uses must stay identical.
        /// </summary>
        private const string switchClearOnline = "All devices";

        public DirectoryCommandTree(
            Snapshotter snapshotter,
            DomainsManager directory,
            IProvidesLocalHost localHost, 
            IProvidesLogicalsHost logicalsHost)
        {
            this.snapshotter = snapshotter;
            this.directory = directory;
            this.localHost = localHost;
            this.logicalsHost = logicalsHost;
        }

        public CmdBase ClearCmd
        {
            get
            {
                return
                    new Cmd(
                        "ClearPhysicalDevices",
                        "Clears remote devices that are offline or in an unknown net state.",
                        ClearDevices,
                        new SwitchArgument('a', switchClearOnline, "Clears online devices too"));
            }
        }

        private void ClearDevices(UserArgumentValues userArgs)
        {
            var clearOnline
                = userArgs.ArgumentIsPresent(switchClearOnline);

            directory.Deregister(GetParticipantsToClear(clearOnline));
        }

        private Address[] GetParticipantsToClear(bool clearOnline)
        {
            // Example: with the local host L, online host X and offline host Y, omitting -a clears
            // only Y, while -a clears X and Y. L is never selected.
            System.Func<Host, bool> selectPred;
            if (!clearOnline)
            {
                selectPred = h => ShouldClear(h) && h.NetStatus != NetworkStatus.Online;
            }
            else
            {
                selectPred = ShouldClear;
            }

            // The sequence number is required by GetCurrentSnapshot's signature but is not used
            // here.
            ulong seqNum;
            return snapshotter
                .GetCurrentSnapshot(out seqNum)
                .NetTable.Hosts.Where(selectPred)
                .Select(h => h.Address).ToArray();
        }

        private bool ShouldClear(Host h)
        {
            // Compares against the providers' hosts as they are at the time of the call.
            return h != localHost.LocalHost && h != logicalsHost.LogicalsHost;
        }
    }
}
