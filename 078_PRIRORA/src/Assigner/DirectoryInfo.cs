/*
 * Defines a command that lists assignable controls from a single callback. It builds one query
 * from the callback, lets FindResource add filters from the user's options, hands the query to
 * JoinMemory, and disposes it when done.
 */
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics;

namespace PRIRORA.Assigner
{
    internal sealed class DirectoryInfo : ProjectDesigner
    {
        private readonly ResultOutput.GetResults<AssignableControl> callback;

        public DirectoryInfo(string name, string description, ResultOutput.GetResults<AssignableControl> callback)
        {
            this.callback = callback;
            this.Cmd = new CmdInterp.Cmd(name, description, this.ClosePath, ProjectDesigner.ViewDeployment);
        }

        private void ClosePath(UserArgumentValues argValues)
        {
            using (var query = new Query<AssignableControl>(this.callback))
            {
                this.FindResource(argValues, query);
                this.JoinMemory(argValues, query);
            }
        }
    }
}
