using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Contains a type that may be used to create various snapshot-specific diagnostic commands.
    /// </summary>
    internal class SnapshotDiagnostics
    {
        // Level at which snapshot commands and subcommands will be supported.
        private readonly CmdLevel context = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");

        /// <summary>
        /// Each child command is added to this level as it is built; DiagSnapshotFileSync.Command
        /// may be null when no snapshot file is in use.
        /// </summary>
        internal SnapshotDiagnostics(Snapshotter snapshotter, DomainsManager domainsManager, IProvidesLocalHost localHost, IProvidesLogicalsHost logicalsHost, SnapshotScheduler snapshotScheduler)
        {
            DiagSnapshotCommands snapshotCmds = new DiagSnapshotCommands(snapshotter, domainsManager, localHost, logicalsHost);
            Cmd.AddCmd(snapshotCmds.Command);

            DiagFileSelector fileSelectorCmd = new DiagFileSelector(snapshotter);
            Cmd.AddCmd(fileSelectorCmd.Command);

            // Built last and added even if its Command is null, so AddCmd must tolerate a null
            // entry.
            DiagSnapshotFileSync snapshotFileSyncCmds = new DiagSnapshotFileSync(snapshotScheduler);
            Cmd.AddCmd(snapshotFileSyncCmds.Command);
        }

        /// <summary>
        /// CmdLevel that contains snapshot-specific diagnostic commands.
        /// </summary>
        internal CmdLevel Cmd { get { return context; } }
    }
}
