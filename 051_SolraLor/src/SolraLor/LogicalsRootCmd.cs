/*
 * Builds the "Logicals" command level and attaches the BUILD, LIST and DESTROY commands to it,
 * handing each command the shared registries it needs; callers reach the level through Cmd.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal class LogicalsRootCmd
    {
        /// <summary>
        /// Initialized before the constructor body runs, so Cmd already holds the level when the
        /// sub-commands are added.
        /// </summary>
        private readonly CmdLevel cmdLevel = new CmdLevel(levelName: "Logicals",
                                                          description: "Interact with logical devices.");

        internal LogicalsRootCmd(LogicalDevicesRegistry logicalDevicesRegistry,
                                 DomainsManager domainsManager, GlobalTagsRegistry globalTagsRegistry)
        {
            //Create sub-commands
            BuildLogicalCmd buildCmd = new BuildLogicalCmd(logicalDevicesRegistry: logicalDevicesRegistry, domainsManager: domainsManager);

            // Each read of Command creates a new Cmd, so each sub-command is read once here and
            // added once.
            Cmd.AddCmd(buildCmd.Command);

            ListLogicalsCmd listCmd = new ListLogicalsCmd(logicalDevicesRegistry: logicalDevicesRegistry, globalTagsRegistry: globalTagsRegistry);

            Cmd.AddCmd(listCmd.Command);

            DestroyLogicalCmd destroyCmd = new DestroyLogicalCmd(logicalDevicesRegistry: logicalDevicesRegistry);

            Cmd.AddCmd(destroyCmd.Command);
        }

        internal CmdLevel Cmd => cmdLevel;
    }
}
