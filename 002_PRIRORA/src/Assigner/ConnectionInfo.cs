/*
 * Defines a list-functions command. When it runs, it wraps the supplied result source in a query,
 * applies the user's filter arguments to that query, and runs it through the shared result output.
 * The query is disposed once RunQueries returns.
 */
namespace Assigner
{
    using System.Linq;

    using PRIRORA.AssignerLib;
    using PRIRORA.AssignerLib.Diagnostics;
    using PRIRORA.CmdInterp;
    using static PRIRORA.CmdInterp.ResultOutput;

    internal sealed class ConnectionInfo : ListFunctionsCommand
    {
        private readonly GetResults<AssignableFunction> updateCommand;

        public ConnectionInfo(string name, string description, GetResults<AssignableFunction> srv)
        {
            updateCommand = srv;
            // The command accepts only the standard list arguments.
            Cmd           = new Cmd(name, description, FormatOptions, StandardArguments.ToArray());
        }

        private void FormatOptions(UserArgumentValues values)
        {
            using (var query = new Query<AssignableFunction>(updateCommand))
            {
                this.AddFiltersToQuery(values, query);

                RunQueries(values, new[] {query});
            }
        }
    }
}
