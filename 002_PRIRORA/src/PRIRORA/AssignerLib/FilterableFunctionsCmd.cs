/*
 * Mirrors the controls list command for assignable functions: each run opens a disposable query on
 * the stored result source, adds the filters taken from the user's arguments, and runs it.
 */
using System.Linq;

using PRIRORA.CmdInterp;
using static PRIRORA.CmdInterp.ResultOutput;
using PRIRORA.AssignerLib;
using PRIRORA.Diagnostics;

namespace PRIRORA.AssignerLib
{
    sealed class FilterableFunctionsCmd : ListFunctionsCommand
    {
        readonly GetResults<AssignableFunction> getResults;

        public FilterableFunctionsCmd(string name, string description, GetResults<AssignableFunction> results)
        {
            getResults = results;

            Cmd = new Cmd(
                name, description, RunCommand,
                                
                StandardArguments
                .ToArray());
        }

        void RunCommand(UserArgumentValues args)
        {
            using(Query<AssignableFunction> e = new Query<AssignableFunction>(getResults))
            {
                // Filters must be in place before RunQueries so that the listed functions reflect
                // them.
                AddFiltersToQuery(args, e);

                RunQueries(args, e);
            }
        }
    }
}
