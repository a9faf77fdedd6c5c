/*
 * Implements the "ParameterController" console command, exported through MEF as an ICommand, which
 * lists parameter controllers chosen by parameter UID or by regularity and regular scope.
 * ListControllers is the handler the Cmd property registers; it takes its starting set from either
 * GetControllersForParameter or GetControllersInScope, narrows it with the name, mapped and
 * primary switches, orders it, and passes the result to ParameterControllersPrinter.
 */
using System.ComponentModel.Composition;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.SolraLor.Parameters;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    [Export(typeof(ICommand))]
    internal sealed class ParameterControllerCommand : ICommand
    {
        private const string ParamUidArg = "paramUid";
        private const string RegularityArg = "regularity";
        private const string RegularArg = "regular";
        private const string NameArg = "name";
        private const string MappedArg = "mapped";
        private const string PrimaryArg = "primary";
        private const string VerboseArg = "verbose";

        public CmdBase Cmd
        {
            get
            {
                // A new Cmd with a fresh argument list is built on every read of this property.
                return new Cmd(
                    "ParameterController",
                    "Lists parameter controllers within a specified scope.",
                    ListControllers,
                    new OptionalArgument(
                        ParamUidArg,
                        "Show only controllers currently mapped to a particular parameter UID."),
                    new SwitchValueArgument(
                        'a',
                        RegularityArg,
                        "Assigner regularity to scope by; ignored if specifying parameter UID."),
                    new SwitchValueArgument(
                        'r',
                        RegularArg,
                        "Regular within the specified regularity; ignored if specifying parameter UID."),
                    new SwitchValueArgument(
                        'n',
                        NameArg,
                        "Partial name to filter by (case sensitive)."),
                    new SwitchArgument(
                        'm',
                        MappedArg,
                        "Show only controllers that are currently mapped to a parameter."),
                    new SwitchArgument(
                        'p',
                        PrimaryArg,
                        "Show only controllers that are designated as a primary state recaller."),
                    new SwitchArgument(
                        'v',
                        VerboseArg,
                        "Whether to show verbose information instead of a summary.")
                    );
            }
        }

        private void ListControllers(UserArgumentValues args)
        {
            uint num;
            // When the paramUid argument parses as a uint, the parameter lookup is used and the -a
            // and -r switches are not consulted at all.
            Dictionary<FunctionId, ParameterController> collection = args.GetUInt32ValueForArgument(ParamUidArg, out num) ? GetControllersForParameter(num) : GetControllersInScope(args);
            // A null result means an unknown UID, and GetControllersForParameter has already
            // printed a message for it; an empty scope returns without printing anything.
            if (collection == null || collection.Count == 0)
                return;
            // The name, mapped and primary filters stack lazily as Where clauses and only run when
            // ToArray enumerates them below.
            IEnumerable<KeyValuePair<FunctionId, ParameterController>> second = collection.AsEnumerable();
            string name;
            if (args.GetValueForArgument(NameArg, out name))
                second = second.Where(pair => pair.Key.Name.Contains(name));
            if (args.ArgumentIsPresent(MappedArg))
                second = second.Where(pair => ((IMapsToParameter)pair.Value).Parameter != null);
            if (args.ArgumentIsPresent(PrimaryArg))
                second = second.Where(pair => pair.Value.IsPrimaryParameterStateRecaller);
            bool flag = args.ArgumentIsPresent(VerboseArg);
            // GroupBy keeps groups in the order their regularity first appears in the dictionary's
            // enumeration, so regularities are not sorted; only regulars within a group are
            // ordered ascending.
            ParameterController[] array = second
                .GroupBy(pair => pair.Key.Regularity)
                .SelectMany(group => group.OrderBy(pair => pair.Key.Regular))
                .Select(pair => pair.Value)
                .ToArray();
            // This message covers a non-empty starting set that the filters emptied.
            if (array.Length == 0)
            {
                System.Console.WriteLine("No controllers found.");
            }
            else
            {
                ParameterControllersPrinter.Print(array, flag);
            }

        }

        private static Dictionary<FunctionId, ParameterController> GetControllersForParameter(uint runtimeUid)
        {
            var parameter = PRIRORA.SolraLor.Parameters.Parameter.LookupByRuntimeUId(runtimeUid);
            if (parameter == null)
            {
                System.Console.WriteLine("Runtime UID does not resolve to a parameter.");
                return null;
            }
            // Controllers are keyed by their assignable function Id; ToDictionary throws if two
            // mapped controllers share an Id.
            return parameter.MappedObjects.OfType<ParameterController>().ToDictionary(controller => ((AssignableFunction)controller.GenericFunction.GenericAssignerFunction).Id);
        }

        private static Dictionary<FunctionId, ParameterController> GetControllersInScope(UserArgumentValues args)
        {
            AssignerRegularity regularity;
            int regular;
            // With no switches the predicate accepts every function id, so all controllers are
            // returned.
            System.Func<FunctionId, bool> getPredicate = id => true;
            if (args.GetEnumValueForArgument<AssignerRegularity>(RegularityArg, out regularity))
                getPredicate = id => id.Regularity == regularity;
            if (args.GetInt32ValueForArgument(RegularArg, out regular))
            {
                // The earlier predicate is copied into its own variable first, because a lambda
                // that called getPredicate directly would see its own reassignment and recurse
                // without end. With -a X and -r 3, an id passes only if its Regularity is X and
                // its Regular is 3; with only -r 3, any regularity with Regular 3 passes.
                System.Func<FunctionId, bool> scopePredicate = getPredicate;
                getPredicate = id => scopePredicate(id) && id.Regular == regular;
            }
            return ParameterController.GetControllers(getPredicate);
        }
    }
}
