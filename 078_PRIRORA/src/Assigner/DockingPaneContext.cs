/*
 * Defines a command that lists assignable functions from one callback. It builds one query and
 * runs JoinMemory on it (MenuSettings overrides JoinMemory to add filters) before ClosePath
 * receives the query. The using block disposes the query afterwards.
 */
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics;

namespace PRIRORA.Assigner
{
    internal sealed class DockingPaneContext : PaneResolver
    {
        private readonly ResultOutput.GetResults<AssignableFunction> callback;

        public DockingPaneContext(string name, string description, ResultOutput.GetResults<AssignableFunction> callback)
        {
            this.callback = callback;
            this.Cmd = new CmdInterp.Cmd(name, description, this.IncreaseToolbar, PaneResolver.FindOptions);
        }

        private void IncreaseToolbar(UserArgumentValues argValues)
        {
            using (var query = new Query<AssignableFunction>(this.callback))
            {
                this.JoinMemory(argValues, query);
                this.ClosePath(argValues, query);
            }
        }
    }
}
