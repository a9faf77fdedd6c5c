/*
 * Offers a list command for assignable controls: the constructor keeps the result source and
 * registers RunCommand with the base class's standard arguments, and each run builds a query over
 * that source, applies the user's filters, runs it, then disposes it.
 */
using System.Linq;

using PRIRORA.CmdInterp;
using static PRIRORA.CmdInterp.ResultOutput;
using PRIRORA.AssignerLib;
using PRIRORA.Diagnostics;

namespace PRIRORA.AssignerLib
{
    sealed class FilterableControlsCmd : ListControlsCommand
    {
        readonly GetResults<AssignableControl> getResults;

        public FilterableControlsCmd(string name, string description, GetResults<AssignableControl> results)
        {
            getResults = results;

            Cmd = new Cmd(
                name, description, RunCommand,
                     
                StandardArguments
                .ToArray());
        }

        void RunCommand(UserArgumentValues args)
        {
            using(Query<AssignableControl> e = new Query<AssignableControl>(getResults))
            {
                AddFiltersToQuery(args, e);

                RunQueries(args, e);
            }
        }
    }
}
