/*
 * Provides a console command that lists parameter controllers. It finds them either through the
 * parameter a runtime UID names or by assigner regularity and regular, then narrows them by name,
 * mapping and primary status. It sorts them and passes them to ParameterControllersPrinter for a
 * summary or verbose output.
 */
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// The MEF export as ICommand lets a composition container that imports ICommand find this
    /// command.
    /// </summary>
    [Export(typeof(ICommand))]
    internal sealed class ParameterControllerCommand : ICommand
    {
        #region Properties

        /// <summary>
        /// Builds a new command object on every access. The optional positional UID takes priority
        /// over -a and -r, because ListControllers skips the scope lookup when a UID is given.
        /// </summary>
        public CmdBase Cmd => new Cmd("ParameterController", "Lists parameter controllers within a specified scope.", ListControllers,
            new OptionalArgument(ParamUidArgument, "Show only controllers currently mapped to a particular parameter UID."),
            new SwitchValueArgument('a', RegularityArgument, "Assigner regularity to scope by; ignored if specifying parameter UID."),
            new SwitchValueArgument('r', RegularArgument, "Regular within the specified regularity; ignored if specifying parameter UID."),
            new SwitchValueArgument('n', NameArgument, "Partial name to filter by (case sensitive)."),
            new SwitchArgument('m', MappedArgument, "Show only controllers that are currently mapped to a parameter."),
            new SwitchArgument('p', PrimaryArgument, "Show only controllers that are designated as a primary state recaller."),
            new SwitchArgument('v', VerboseArgument, "Whether to show verbose information instead of a summary."));

        #endregion

        #region Methods

        private void ListControllers(UserArgumentValues args)
        {
            // A UID that parses selects the parameter path. Otherwise the regularity and regular
            // switches define the scope.
            System.Collections.Generic.Dictionary<FunctionId, ParameterController> controllers = args.GetUInt32ValueForArgument(ParamUidArgument, out uint runtimeUId)
                ? GetControllersForParameter(runtimeUId)
                : GetControllersInScope(args);

            // Both null (the UID matched no parameter, which is already reported) and empty return
            // quietly here, so "No controllers found." appears only when filters remove every
            // match.
            if (controllers == null || controllers.Count == 0)
                return;

            System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<FunctionId, ParameterController>> filtered = controllers.AsEnumerable();

            // Contains is ordinal, so the name match is case sensitive, as the help text says.
            if (args.GetValueForArgument(NameArgument, out string namePart))
                filtered = filtered.Where(pair => pair.Key.Name.Contains(namePart));

            if (args.ArgumentIsPresent(MappedArgument))
                filtered = filtered.Where((System.Collections.Generic.KeyValuePair<FunctionId, ParameterController> pair) => !(((IMapsToParameter)pair.Value).Parameter is null));

            if (args.ArgumentIsPresent(PrimaryArgument))
                filtered = filtered.Where((System.Collections.Generic.KeyValuePair<FunctionId, ParameterController> pair) => pair.Value.IsPrimaryParameterStateRecaller);

            bool verbose = args.ArgumentIsPresent(VerboseArgument);
            // Groups appear in the order their first entry is met, and each group is sorted by
            // ascending Regular. For example, (A,3),(B,1),(A,1) becomes (A,1),(A,3),(B,1).
            ParameterController[] sorted = (from entry in filtered.GroupBy((System.Collections.Generic.KeyValuePair<FunctionId, ParameterController> pair) => pair.Key.Regularity).SelectMany(@group => @group.OrderBy(pair => pair.Key.Regular))
                                select entry.Value).ToArray();

            if (sorted.Length == 0)
                System.Console.WriteLine("No controllers found.");
            else
                ParameterControllersPrinter.Print(sorted, verbose);
        }

        private static System.Collections.Generic.Dictionary<FunctionId, ParameterController> GetControllersForParameter(uint runtimeUId)
        {
            Parameter parameter = Parameter.LookupByRuntimeUId(runtimeUId);

            if (parameter is null)
            {
                System.Console.WriteLine("Runtime UID does not resolve to a parameter.");
                return null;
            }

            // ToDictionary throws if two mapped controllers share the same function Id.
            return parameter.MappedObjects.OfType<ParameterController>().ToDictionary(controller => ((AssignableFunction)controller.GenericFunction.GenericAssignerFunction).Id);
        }

        private static System.Collections.Generic.Dictionary<FunctionId, ParameterController> GetControllersInScope(UserArgumentValues args)
        {
            // With no switches, the filter accepts every id, so the scope is all controllers.
            System.Func<FunctionId, bool> filter = id => true;

            if (args.GetEnumValueForArgument(RegularityArgument, out AssignerRegularity regularity))
                filter = id => id.Regularity == regularity;

            if (args.GetInt32ValueForArgument(RegularArgument, out int regular))
            {
                // Copies the current filter into a local so the new lambda calls the earlier
                // filter and does not capture the reassigned variable, which would recurse without
                // end.
                System.Func<FunctionId, bool> regularityFilter = filter;
                filter = id => regularityFilter(id) && id.Regular == regular;
            }

            return ParameterController.GetControllers(filter);
        }

        #endregion

        #region Constants

        /// <summary>
        /// These keys must match the names used when the arguments are declared in Cmd.
        /// </summary>
        private const string ParamUidArgument = "paramUid";
        private const string RegularityArgument = "regularity";
        private const string RegularArgument = "regular";
        private const string NameArgument = "name";
        private const string MappedArgument = "mapped";
        private const string PrimaryArgument = "primary";
        private const string VerboseArgument = "verbose";

        #endregion
    }
}
