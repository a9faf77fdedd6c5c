/*
 * Builds the "Logicals" command level and fills it with the BUILD, LIST and DESTROY commands. Each
 * command comes from its own helper class built from the shared registries.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal class ImageContextOutlineAttribute
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the level already exists when the
        /// constructor calls AddCmd.
        /// </summary>
        private readonly CmdLevel commandLevel = new CmdLevel("Logicals", "Interact with logical devices.");

        internal ImageContextOutlineAttribute(LogicalDevicesRegistry registry, DomainsManager domainsManager, GlobalTagsRegistry tagsRegistry)
        {
            var contextLoader = new ContextLoaderOutlineAttribute(registry, domainsManager);
            Cmd.AddCmd(contextLoader.CopyBuilder);
            var methodHelper = new MethodHelperOutlineAttribute(registry, tagsRegistry);
            Cmd.AddCmd(methodHelper.AttachWindow);
            var commandSerializer = new CommandSerializerOutlineAttribute(registry);
            Cmd.AddCmd(commandSerializer.ShowNetwork);
        }

        internal CmdLevel Cmd => commandLevel;
    }
}
