/*
 * Groups the snapshot commands under one SNAPshot command level. The constructor builds three
 * command providers from the injected services and adds one command from each to the level, which
 * callers reach through Cmd.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor
{
    internal class PageLoader
    {
        /// <summary>
        /// Filled by the constructor, so the level already holds its commands by the time Cmd is
        /// read.
        /// </summary>
        private readonly CmdLevel cmdLevel = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");

        internal PageLoader(Snapshotter snapshotter, DomainsManager domainsManager, IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider, AssistantSite site)
        {
            // Each provider receives only the services its commands use; the rotator-based one
            // gets just the site.
            var snapshotCmds = new DockingPaneCollection(snapshotter, domainsManager, localHostProvider, logicalsHostProvider);
            Cmd.AddCmd(snapshotCmds.ExtractActivity);

            var snapshotSerializerCmds = new WindowSerializer(snapshotter);
            Cmd.AddCmd(snapshotSerializerCmds.JoinEditor);

            var fileSwitchCtrlCmds = new PackageSet(site);
            Cmd.AddCmd(fileSwitchCtrlCmds.CleanBookmark);
        }

        internal CmdLevel Cmd
        {
            get
            {
                return this.cmdLevel;
            }
        }
    }
}
