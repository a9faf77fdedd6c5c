/*
 * Defines a list-controls command. When it runs, it wraps the supplied control result source in a
 * query, applies the user's filter arguments to that query, and runs it through the shared result
 * output. The query is disposed once RunQueries returns.
 */
namespace Assigner
{
    using System.Linq;

    using PRIRORA.AssignerLib;
    using PRIRORA.AssignerLib.Diagnostics;
    using PRIRORA.CmdInterp;
    using static PRIRORA.CmdInterp.ResultOutput;

    internal sealed class XmlFileLoader : ListControlsCommand
    {
        private readonly GetResults<AssignableControl> updateCommand;

        public XmlFileLoader(string name, string description, GetResults<AssignableControl> srv)
        {
            updateCommand = srv;
            // The command accepts only the standard list arguments.
            Cmd           = new Cmd(name, description, FormatOptions, StandardArguments.ToArray());
        }

        private void FormatOptions(UserArgumentValues values)
        {
            using (var query = new Query<AssignableControl>(updateCommand))
            {
                this.AddFiltersToQuery(values, query);

                RunQueries(values, new[] {query});
            }
        }
    }
}
