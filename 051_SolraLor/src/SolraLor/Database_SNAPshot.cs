using PRIRORA.CmdInterp;

namespace SolraLor
{
    /// <summary>
    /// Allows interaction with an instance of an <see cref="PRIRORA.SolraLor.Snapshotting.Snapshotter"/>.
    /// </summary>
    internal class Database_SNAPshot
    {
        /// <summary>
        /// A single level object per instance; all sub-commands are added to it in the constructor.
        /// </summary>
        private readonly CmdLevel cmdLevel = new CmdLevel(
            "SNAPshot", "Interact with I/O Net snapshots."
        );
        
        /// <summary>
        /// Initialize a repl instance
        /// </summary>
        /// <param name="snapshotter">     The snapshotter to interact with. </param>
        /// <param name="domains">         Access to SolraLor's domain registrations. </param>
        /// <param name="localHost">   The local host controller. </param>
        /// <param name="logicalsHost">      Registry for registered SolraLor's logical components. </param>
        /// <param name="snapshotSync"> Process managing logic relating to automatically synchronizing 
        /// SolraLor metadata using snapshot files.
        /// </param>
        internal Database_SNAPshot(
            PRIRORA.SolraLor.Snapshotting.Snapshotter snapshotter,
            PRIRORA.SolraLor.Domains.DomainsManager domains,
            PRIRORA.SolraLor.IProvidesLocalHost localHost,
            PRIRORA.SolraLor.Logicals.IProvidesLogicalsHost logicalsHost,
            IconCollectionDatabaseEditor snapshotSync 
        )
        {
            // Adding order decides the order sub-commands are registered under this level.
            SolutionInfoDatabaseEditor snapInfo = new SolutionInfoDatabaseEditor( snapshotter, domains, localHost, logicalsHost );
            Cmd.AddCmd( snapInfo.JoinCondition );

            ResourceQueueDatabaseEditor snapDirectory = new ResourceQueueDatabaseEditor( snapshotter );
            Cmd.AddCmd( snapDirectory.InsertXmlFile );

            Database_PrintEventsLogs snapStatus = new Database_PrintEventsLogs( snapshotSync );
            // Command may be null when the sync editor has no file rotator.
            Cmd.AddCmd( snapStatus.Command );
        }

        internal CmdLevel Cmd 
        {
            // The same level instance is returned on every call.
            get { return cmdLevel; }
        }
    }
}
