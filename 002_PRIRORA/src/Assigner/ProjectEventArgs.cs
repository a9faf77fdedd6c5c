/*
 * Defines a command that lists assignable functions. Its constructor wraps the given result source
 * in a Cmd built from the base class's standard arguments. Each run builds a disposable query,
 * applies the user's filter arguments and outputs the results.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Diagnostics;
using PRIRORA.CmdInterp;
using static PRIRORA.CmdInterp.ResultOutput;
using System.Linq;

namespace Assigner {
    internal sealed class ProjectEventArgs : ListFunctionsCommand {
        private readonly GetResults<AssignableFunction> getResults;

		public ProjectEventArgs(string name, string description,
	        GetResults<AssignableFunction> getResults) {
		    this.getResults = getResults;
		    Cmd = new Cmd(name, description, ListFunctions, StandardArguments.ToArray());
	    }

		private void ListFunctions(UserArgumentValues args) {
        	using var query = new Query<AssignableFunction>(getResults);
        	AddFiltersToQuery(args, query);
            RunQueries<AssignableFunction>(args, query);
        }
    }
}
