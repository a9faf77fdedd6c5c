/*
 * Groups the BUILD, LIST and DESTROY logical-device commands under a single "Logicals" command
 * level. The constructor creates each command class with the registries it needs and adds its Cmd
 * to that level.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal class ComponentListConditionSet
    {
        /// <summary>
        /// The level is created once per instance, and the constructor fills it before anything can
        /// read Cmd.
        /// </summary>
        private readonly CmdLevel cmdLevel = new CmdLevel("Logicals", "Interact with logical devices.");

        internal ComponentListConditionSet(LogicalDevicesRegistry registry, DomainsManager domainsManager, GlobalTagsRegistry tagsRegistry)
        {
            var buildCommand = new ConnectionAttributeConditionSet(registry, domainsManager);
            Cmd.AddCmd(buildCommand.OpenIcon);
            var listCommand = new RegistryTableConditionSet(registry, tagsRegistry);
            Cmd.AddCmd(listCommand.AttachDialog);
            var destroyCommand = new ConnectionOptionsConditionSet(registry);
            Cmd.AddCmd(destroyCommand.DeleteStore);
        }
        
        internal CmdLevel Cmd { get { return cmdLevel; } }
    }
}
