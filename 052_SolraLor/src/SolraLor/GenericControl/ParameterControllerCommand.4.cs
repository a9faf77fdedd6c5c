/*
 * Provides a diagnostics command that lists parameter controllers on the console. Execute picks
 * the starting set in one of two ways: if the paramUid argument parses as an unsigned integer, it
 * takes the controllers mapped to that parameter; otherwise it takes the controllers matching the
 * regularity and regular scope switches. It then narrows that set by name substring, mapped state
 * and primary flag. It orders what is left and passes it to ParameterControllersPrinter, along
 * with whether verbose output was asked for.
 */
using System.Linq;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// The export lets composition discover this class as an ICommand without an explicit
    /// registration.
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(PRIRORA.SolraLor.GenericControl.Diagnostics.ICommand))]
    internal sealed class ParameterControllerCommand : PRIRORA.SolraLor.GenericControl.Diagnostics.ICommand
    {

        private const string ParamUidArgument = "paramUid";
        private const string RegularityArgument = "regularity";
        private const string RegularArgument = "regular";
        private const string NameArgument = "name";
        private const string MappedArgument = "mapped";
        private const string PrimaryArgument = "primary";
        private const string VerboseArgument = "verbose";

        public ParameterControllerCommand()
        {
        }

        /// <summary>
        /// A new Cmd is built on each read of this property, and Execute is bound as its handler.
        /// </summary>
        public PRIRORA.CmdInterp.CmdBase Cmd => new PRIRORA.CmdInterp.Cmd("ParameterController", "Lists parameter controllers within a specified scope.", new PRIRORA.CmdInterp.CmdArgsDelegate(this.Execute), new PRIRORA.CmdInterp.Argument[]
        {
            new PRIRORA.CmdInterp.OptionalArgument(ParamUidArgument, "Show only controllers currently mapped to a particular parameter UID."),
            new PRIRORA.CmdInterp.SwitchValueArgument('a', RegularityArgument, "Assigner regularity to scope by; ignored if specifying parameter UID."),
            new PRIRORA.CmdInterp.SwitchValueArgument('r', RegularArgument, "Regular within the specified regularity; ignored if specifying parameter UID."),
            new PRIRORA.CmdInterp.SwitchValueArgument('n', NameArgument, "Partial name to filter by (case sensitive)."),
            new PRIRORA.CmdInterp.SwitchArgument('m', MappedArgument, "Show only controllers that are currently mapped to a parameter."),
            new PRIRORA.CmdInterp.SwitchArgument('p', PrimaryArgument, "Show only controllers that are designated as a primary state recaller."),
            new PRIRORA.CmdInterp.SwitchArgument('v', VerboseArgument, "Whether to show verbose information instead of a summary.")
        });

        private void Execute(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            string nameFilter;
            uint runtimeUid;
            // Once paramUid parses, the regularity and regular switches are never read, which
            // matches their help text.
            System.Collections.Generic.Dictionary<PRIRORA.NetworkTypes.FunctionId, PRIRORA.SolraLor.GenericControl.ParameterController> dictionary = args.GetUInt32ValueForArgument(ParamUidArgument, out runtimeUid) ? GetControllersForParameter(runtimeUid) : GetControllersInScope(args);
            // Null means the UID did not resolve, and that message is already printed. An empty
            // starting set returns without printing anything.
            if (dictionary == null || dictionary.Count == 0)
            {
                return;
            }
            System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<PRIRORA.NetworkTypes.FunctionId, PRIRORA.SolraLor.GenericControl.ParameterController>> enumerable = dictionary.AsEnumerable<System.Collections.Generic.KeyValuePair<PRIRORA.NetworkTypes.FunctionId, PRIRORA.SolraLor.GenericControl.ParameterController>>();
            if (args.GetValueForArgument(NameArgument, out nameFilter))
            {
                // string.Contains is ordinal and case sensitive, so a filter of "Gain" does not
                // match "gain".
                enumerable = enumerable.Where(pair => pair.Key.Name.Contains(nameFilter));
            }
            if (args.ArgumentIsPresent(MappedArgument))
            {
                enumerable = enumerable.Where(pair => ((PRIRORA.SolraLor.Parameters.IMapsToParameter)pair.Value).Parameter != null);
            }
            if (args.ArgumentIsPresent(PrimaryArgument))
            {
                enumerable = enumerable.Where(pair => pair.Value.IsPrimaryParameterStateRecaller);
            }
            bool showVerbose = args.ArgumentIsPresent(VerboseArgument);
            // GroupBy keeps the groups in the order in which each regularity first appears, so
            // regularities are not sorted. Inside each group, OrderBy sorts by Regular and keeps
            // ties in their original order. For example, keys (B,2), (A,5), (B,1) come out as
            // (B,1), (B,2), (A,5).
            PRIRORA.SolraLor.GenericControl.ParameterController[] controllers = enumerable
                .GroupBy(pair => pair.Key.Regularity)
                .SelectMany(group => group.OrderBy(pair => pair.Key.Regular))
                .Select(pair => pair.Value)
                .ToArray<PRIRORA.SolraLor.GenericControl.ParameterController>();
            // This is reached only when the name, mapped or primary filters removed every entry.
            if (controllers.Length == 0)
            {
                System.Console.WriteLine("No controllers found.");
                return;
            }
            PRIRORA.SolraLor.GenericControl.Diagnostics.ParameterControllersPrinter.Print(controllers, showVerbose);
        }

        private static System.Collections.Generic.Dictionary<PRIRORA.NetworkTypes.FunctionId, PRIRORA.SolraLor.GenericControl.ParameterController> GetControllersForParameter(uint runtimeUid)
        {
            PRIRORA.SolraLor.Parameters.Parameter parameter = PRIRORA.SolraLor.Parameters.Parameter.LookupByRuntimeUId(runtimeUid);
            // Casting to object forces a reference null check, so any overloaded == on Parameter
            // is bypassed.
            if ((object)parameter == null)
            {
                System.Console.WriteLine("Runtime UID does not resolve to a parameter.");
                return null;
            }
            // Each controller is keyed by its assigner function's Id. ToDictionary throws if two
            // controllers share an Id.
            return parameter.MappedObjects.OfType<PRIRORA.SolraLor.GenericControl.ParameterController>().ToDictionary((PRIRORA.SolraLor.GenericControl.ParameterController controller) => ((PRIRORA.AssignerLib.AssignableFunction)controller.GenericFunction.GenericAssignerFunction).Id);
        }

        private static System.Collections.Generic.Dictionary<PRIRORA.NetworkTypes.FunctionId, PRIRORA.SolraLor.GenericControl.ParameterController> GetControllersInScope(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            PRIRORA.NetworkTypes.AssignerRegularity regularity;
            int regular;
            // With neither switch given, this predicate accepts every function id, so the whole
            // set is returned.
            System.Func<PRIRORA.NetworkTypes.FunctionId, bool> filter = (PRIRORA.NetworkTypes.FunctionId functionId) => true;
            if (args.GetEnumValueForArgument(RegularityArgument, out regularity))
            {
                filter = (PRIRORA.NetworkTypes.FunctionId functionId) => functionId.Regularity == regularity;
            }
            if (args.GetInt32ValueForArgument(RegularArgument, out regular))
            {
                // The old predicate is copied into a local first. If the new lambda captured
                // filter itself, it would call itself after this reassignment and recurse without
                // end.
                System.Func<PRIRORA.NetworkTypes.FunctionId, bool> previousFilter = filter;
                filter = (PRIRORA.NetworkTypes.FunctionId functionId) => previousFilter(functionId) && functionId.Regular == regular;
            }
            // The composed predicate is handed to GetControllers, which supplies the dictionary
            // that Execute goes on to filter.
            return PRIRORA.SolraLor.GenericControl.ParameterController.GetControllers(filter);
        }
    }
}
