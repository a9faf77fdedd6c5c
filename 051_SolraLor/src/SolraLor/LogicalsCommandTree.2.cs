/*
 * Builds the "Logicals" command level and registers three child commands on it in the constructor:
 * the one exposed by ConditionLayout.FreeAssembly, the LIST command and the one exposed by
 * StubHelper.ReplaceMemory. The registries passed in are shared by those commands, and callers
 * reach the level through Cmd.
 */
using PRIRORA.CmdInterp;

namespace SolraLor
{
    internal class LogicalsCommandTree
    {
        #region Members

        private readonly CmdLevel cmdLevel = new CmdLevel("Logicals", "Interact with logical devices.");

        #endregion

        #region Constructor

        internal LogicalsCommandTree
        (
            PRIRORA.SolraLor.Logicals.LogicalDevicesRegistry logicalsRegistry,
            PRIRORA.SolraLor.Domains.DomainsManager domains,
            PRIRORA.SolraLor.Tagging.GlobalTagsRegistry tags
        )
        {
            var listCommandTree = new ConditionLayout(logicalsRegistry, domains);
            Cmd.AddCmd(listCommandTree.FreeAssembly);

            var listLogicalsCommand = new ListLogicalsCommand(logicalsRegistry, tags);
            Cmd.AddCmd(listLogicalsCommand.Command);

            var subscribeCommandTree = new StubHelper(logicalsRegistry);
            Cmd.AddCmd(subscribeCommandTree.ReplaceMemory);
        }

        #endregion

        #region Properties

        internal CmdLevel Cmd => cmdLevel;

        #endregion
    }
}
