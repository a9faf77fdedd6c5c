using System.Linq;
using System.Windows.Forms;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Diagnostics;
using PRIRORA.CmdInterp;
using static PRIRORA.CmdInterp.ResultOutput;

namespace Assigner
{
    /// <summary>
    /// Displays a hierarchy list of functions.
    /// </summary>
    internal sealed class ImageType : ListFunctionsCommand
    {
        /// <summary>
        /// Constructs a helper to evaluate and display a list of assigner functions based on the given arguements.
        /// </summary>
        /// <param name="name">Specifies the name of the command.</param>
        /// <param name="description">Specifies a brief description of the what this command performs.</param>
        /// <param name="map">Specifies the name-space map.</param>
        public ImageType(string name, string description, GetResults<AssignableFunction> map)
        {
            // The map is kept so every run queries the functions present at that moment, not those
            // at construction.
            nodeMap = map;

            // The standard list-functions arguments give this command the same filters as the base
            // listing.
            Cmd = new Cmd
                (
                    name: name,
                    description: description,
                    UseArgs,
                    args: ListFunctionsCommand.StandardArguments.ToArray()
                );
        }

        /// <summary>
        /// Performs the command.
        /// </summary>
        /// <param name="args">Specifies the input command line.</param>
        private void UseArgs(UserArgumentValues args)
        {
            // Disposing the query ends it even if adding filters or printing results throws.
            using (var query = new Query<AssignableFunction>(nodeMap))
            {
                // Filters have to be applied before running, otherwise every function in the map
                // is listed.
                AddFiltersToQuery(args, query);
                RunQueries
                    (
                        args,
                        new[] { query }
                    );
            }
        }

        private readonly GetResults<AssignableFunction> nodeMap;
    }
}
