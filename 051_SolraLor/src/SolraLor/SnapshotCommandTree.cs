/*
 * Builds the "SNAPshot" command level and, in its constructor, adds the clear-devices, FILE and
 * SYNC commands, passing each the dependencies it needs. The SYNC command's Command property
 * returns null when the given ControlLayout has no FileRotator, and that value is passed to AddCmd
 * as is.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal class SnapshotCommandTree
    {
        #region Members

        private readonly CmdLevel cmdLevel = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");

        #endregion

        #region Constructor

        internal SnapshotCommandTree
        (
            Snapshotter snapshotter, DomainsManager domainsManager, IProvidesLocalHost proHost, IProvidesLogicalsHost logicalsHost, ControlLayout fileRotator
        )
        {
            var groupCommandTree = new ClearPhysicalDevicesCommand(snapshotter, domainsManager, proHost, logicalsHost);
            Cmd.AddCmd(groupCommandTree.Command);

            var snapCommandTree = new SnapshotFileCommand(snapshotter);
            Cmd.AddCmd(snapCommandTree.Command);

            var syncCommandTree = new SnapshotSyncCommand(fileRotator);
            Cmd.AddCmd(syncCommandTree.Command);
        }

        #endregion

        #region Properties

        internal CmdLevel Cmd => cmdLevel;

        #endregion
    }
}
