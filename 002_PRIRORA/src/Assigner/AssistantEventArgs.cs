namespace Assigner
{
    using PRIRORA.NetworkTypes;
}

namespace Assigner
{
    using System.Linq;
    using PRIRORA.AssignerLib;
    using PRIRORA.AssignerLib.Diagnostics;
    using PRIRORA.CmdInterp;
    using static PRIRORA.CmdInterp.ResultOutput;

    /// <summary>
    /// Displays a list of controls.
    /// </summary>
    internal sealed class AssistantEventArgs : ListControlsCommand
    {
        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="name">Specifies the name of the command.</param>
        /// <param name="description">Specifies a brief description of the what this command performs.</param>
        /// <param name="map">Specifies the name-space map.</param>
        public AssistantEventArgs(string name, string description, GetResults<AssignableControl> map)
        {
            // The map is kept so each run of the command builds a fresh query over the current
            // controls.
            nodeMap = map;

            // The command takes the standard list-controls arguments, so it accepts the same
            // filters as the base command.
            Cmd = new Cmd
                (
                    name: name,
                    description: description,
                    UseArgs,
                    args: ListControlsCommand.StandardArguments.ToArray()
                );
        }

        /// <summary>
        /// Performs the command.
        /// </summary>
        /// <param name="args">Specifies the input command line.</param>
        private void UseArgs(UserArgumentValues args)
        {
            // The query is disposed once the results have been run, even if filtering or output
            // throws.
            using (var query = new Query<AssignableControl>(nodeMap))
            {
                // Filters must be added before the query is run, or the listing covers every
                // control in the map.
                AddFiltersToQuery(args, query);

                RunQueries
                    (
                        args,
                        new[] { query }
                    );
            }
        }

        private readonly GetResults<AssignableControl> nodeMap;
    }
}
