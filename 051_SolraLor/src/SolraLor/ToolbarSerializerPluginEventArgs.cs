/*
 * Groups snapshot-related console commands under one "SNAPshot" command level. The constructor
 * builds four command providers from the injected services, and each one exposes a single command.
 * Those commands are added to the level in a fixed order: snapshot, offline, sync, validate.
 * Callers reach the finished level through the Cmd property.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;
using CmdLevel = PRIRORA.CmdInterp.CmdLevel;

namespace SolraLor
{
    class ToolbarSerializerPluginEventArgs
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the level already exists when the
        /// constructor adds commands to it.
        /// </summary>
        private readonly CmdLevel captionSet = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");

        internal ToolbarSerializerPluginEventArgs(
            Snapshotter snapshotterSvr,
            DomainsManager domainsSvr,
            IProvidesLocalHost localHostProvider,
            IProvidesLogicalsHost logicalHostProvider,
            PcitureEditorPluginEventArgs tableNodeSource)
        {
            // Snapshot-specific commands.
            var snapshotCmd = new DirectoryResolverPluginEventArgs(
                snapshotterSvr,
                domainsSvr,
                localHostProvider,
                logicalHostProvider);
            Cmd.AddCmd(snapshotCmd.CopyActivity);

            var offlineCmd = new NodeTablePluginEventArgs(snapshotterSvr);
            Cmd.AddCmd(offlineCmd.PublishQueue);

            var syncCmd = new FileStreamPluginEventArgs(tableNodeSource);
            // DeployAddin yields null when the supplied source has no FileRotator, and that null
            // is passed to AddCmd unchanged.
            Cmd.AddCmd(syncCmd.DeployAddin);

            var validateCmd = new TemplateEventArgsPluginEventArgs();
            Cmd.AddCmd(validateCmd.UncheckDockingPane);
        }

        /// <summary>
        /// Within the constructor, "Cmd" refers to this property and therefore to captionSet.
        /// </summary>
        internal CmdLevel Cmd { get { return this.captionSet; } }
    }
}
