/*
 * Builds the SNAPshot command level and adds ClearPhysicalDevices, FILE and ValidateSnapshot to
 * it, in that order. The snapshotter, domains manager and host providers go to the first, the
 * snapshotter alone goes to the second, and the third needs none of them.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Command level holding the snapshot commands.
    /// </summary>
    internal class TreeNodeManagerActivityQueue
    {
        internal CmdLevel Cmd
            => cmdLevel;
        internal TreeNodeManagerActivityQueue(Snapshotter snapshotter, DomainsManager domainsManager, IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider, TextFileListActivityQueue snapshotFile)
		{
            var hostQCommands = new QueueEventArgsActivityQueue(snapshotter, domainsManager, localHostProvider, logicalsHostProvider);
            this.cmdLevel.AddCmd ( hostQCommands.JoinCommand );

            var fileCommands = new EmulatorSettingsActivityQueue(snapshotter);
            this.cmdLevel.AddCmd ( fileCommands.FreeCondition );

            var validationCommands = new DomainTypeActivityQueue();
            this.cmdLevel.AddCmd ( validationCommands.PublishDeployment );
        }

        /// <summary>
        /// This is a field initialiser, so the level exists before the constructor adds commands to
        /// it.
        /// </summary>
        private readonly CmdLevel cmdLevel =
                new CmdLevel (
                        "SNAPshot" ,
                        "Interact with I/O Net snapshots." );
    }
}
