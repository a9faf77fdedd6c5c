/*
 * Builds the "Logicals" command level and adds the BUILD, LIST and DESTROY commands to it. Each
 * command comes from a helper that receives only the registries it needs, and the level is exposed
 * through Cmd.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// Allows access to the logic-related commands.
    /// </summary>
    internal class LogicalsCommandTree
    {
        private readonly CmdLevel cmds = new CmdLevel("Logicals", "Interact with logical devices.");

        internal LogicalsCommandTree(
            LogicalDevicesRegistry logicsRegistry,
            DomainsManager domainsManager,
            GlobalTagsRegistry tagsManager)
        {
            // The helpers are not stored; the Cmd each one returns holds a handler delegate bound
            // to that helper instance, which keeps it alive.
            var build = new BuildCmdsLevel(logicsRegistry, domainsManager);
            Cmd.AddCmd(build.AddCmd);

            var list = new ListCmdsLevel(logicsRegistry, tagsManager);
            Cmd.AddCmd(list.AddCmd);

            var destroy = new DevicesCommandTree(logicsRegistry);
            Cmd.AddCmd(destroy.AddCmd);
        }

        internal CmdLevel Cmd
        {
            get { return cmds; }
        }
    }
}
