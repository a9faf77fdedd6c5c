using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Provides all pertinent I/O Net snapshot commands.
    /// </summary>
    internal class CommandDictionaryMethodTree
    {
        /// <summary>
        /// Constructs a new instance of <see cref="CommandDictionaryMethodTree"/>.
        /// </summary>
        /// <param name="snapshotter">The <see cref="Snapshotter"/> used in most of these commands.</param>
        internal CommandDictionaryMethodTree(
            Snapshotter snapshotter,
            DomainsManager domainsManager,
            IProvidesLocalHost localHostProvider,
            IProvidesLogicalsHost logicalsHostProvider,
            ResourceLoaderMethodTree fileSource)
        {
            // Each helper builds its command once here; the resulting commands are added under the
            // SNAPshot level.
            DatabaseResolverMethodTree databaseResolverMethodTree = new DatabaseResolverMethodTree(snapshotter, domainsManager, localHostProvider, logicalsHostProvider);
            Cmd.AddCmd(databaseResolverMethodTree.AllocateBookmark);
            ComponentEditorMethodTree componentEditorMethodTree = new ComponentEditorMethodTree(snapshotter);
            Cmd.AddCmd(componentEditorMethodTree.CheckDatabase);
            TemplateDesignerMethodTree templateDesignerMethodTree = new TemplateDesignerMethodTree(fileSource);
            // DisconnectBitmap is null when the file source has no rotator, so the SYNC command
            // may be missing from this level.
            Cmd.AddCmd(templateDesignerMethodTree.DisconnectBitmap);
        }

        /// <summary>
        /// Gets the <see cref="CmdLevel"/> representing inner snapshot commands.
        /// </summary>
        internal CmdLevel Cmd
        {
            get { return cmdLevel; }
        }

        /// <summary>
        /// Built once per instance, so commands added in the constructor stay attached to this
        /// level.
        /// </summary>
        private readonly CmdLevel cmdLevel = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");
    }
}
