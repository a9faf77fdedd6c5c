/*
 * Assembles the "SNAPshot" command level by creating three helper managers and adding one command
 * from each of them. The helpers are held only through the commands they return.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Diagnostics.Snapshotting;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Logicals;
    using PRIRORA.SolraLor.Snapshotting;

    internal class NetworkEventArgsDirectoryManager
    {
        /// <summary>
        /// Initialised before the constructor body runs, so Cmd is non-null when the AddCmd calls
        /// below use it.
        /// </summary>
        private readonly CmdLevel cmdLevel = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");

        internal NetworkEventArgsDirectoryManager
        (
            Snapshotter snapshotter, 
            DomainsManager domainsManager, 
            IProvidesLocalHost localHostProvider, 
            IProvidesLogicalsHost logicalsHostProvider, 
            ToolboxInfoDirectoryManager fileRotatorSource
        )
        {
            var snapshotCommands = new MemoryContextDirectoryManager(snapshotter, domainsManager, localHostProvider, logicalsHostProvider);
            Cmd.AddCmd(snapshotCommands.BatchBuildServer);

            var snapshotterCommands = new  LineScopeDirectoryManager(snapshotter);
            Cmd.AddCmd(snapshotterCommands.SortStore);

            var events = new AddinTypeDirectoryManager(fileRotatorSource);
            // This command is null when the rotator source has no rotator.
            Cmd.AddCmd(events.SaveReference);
        }

        internal CmdLevel Cmd
        {
            get
            {
                return cmdLevel;
            }
        }
    }
}
