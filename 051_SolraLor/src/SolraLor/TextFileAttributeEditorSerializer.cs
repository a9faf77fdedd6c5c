/*
 * Groups the BUILD, LIST and DESTROY commands under one "Logicals" command level, creating each
 * command once in the constructor with the shared registries.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Logicals;
    using PRIRORA.SolraLor.Tagging;

    internal class TextFileAttributeEditorSerializer
    {
        /// <summary>
        /// Initialised before the constructor body runs, so the level already exists when the
        /// commands are added to it.
        /// </summary>
        private readonly CmdLevel commandLevel = new CmdLevel(
            "Logicals",
            "Interact with logical devices.");
        internal TextFileAttributeEditorSerializer(
            LogicalDevicesRegistry logicalDevicesRegistry,
            DomainsManager domainsManager,
            GlobalTagsRegistry globalTagsRegistry)
        {
            ProjectSettingsEditorSerializer build = new ProjectSettingsEditorSerializer(logicalDevicesRegistry, domainsManager);
            this.commandLevel.AddCmd(build.LoadMenu);

            ConnectionLayoutEditorSerializer list = new ConnectionLayoutEditorSerializer(logicalDevicesRegistry, globalTagsRegistry);
            this.commandLevel.AddCmd(list.UncheckStream);

            LineListEditorSerializer destroy = new LineListEditorSerializer(logicalDevicesRegistry);
            this.commandLevel.AddCmd(destroy.PublishSelection);
        }

        /// <summary>
        /// Returns the same level instance on every access.
        /// </summary>
        internal CmdLevel Cmd => this.commandLevel;
    }
}
