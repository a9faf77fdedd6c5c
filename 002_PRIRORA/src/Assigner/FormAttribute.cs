/*
 * Defines a command that lists assignable controls. Its constructor wraps the given result source
 * in a Cmd built from the base class's standard arguments. Each run queries that source, applies
 * the user's filters and outputs the results.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Diagnostics;
using PRIRORA.CmdInterp;
using static PRIRORA.CmdInterp.ResultOutput;
using System.Linq;

namespace Assigner {
    internal sealed class FormAttribute : ListControlsCommand {
        private readonly GetResults<AssignableControl> getResults;

		public FormAttribute(string name, string description,
	        GetResults<AssignableControl> getResults) {
		    this.getResults = getResults;
		    Cmd = new Cmd(name, description, ListControls, StandardArguments.ToArray());
	    }

		private void ListControls(UserArgumentValues args) {
        	// The using declaration disposes the query when the method returns, after the queries
        	// have run.
        	using var query = new Query<AssignableControl>(getResults);
        	AddFiltersToQuery(args, query);
            RunQueries<AssignableControl>(args, query);
        }
    }
}
