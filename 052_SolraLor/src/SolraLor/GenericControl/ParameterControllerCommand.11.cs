/*
 * Implements a console command, exported through MEF as an ICommand, that lists parameter
 * controllers. Execute first picks a source set: the controllers mapped to one parameter when a
 * UID is given, otherwise the controllers whose function Id matches a regularity and regular
 * predicate. It then narrows that set with the optional name, mapped and primary filters, orders
 * it and passes it to ParameterControllersPrinter. Each run works only from its parsed arguments,
 * with no state kept between calls.
 */
namespace SolraLor.GenericControl
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using PRIRORA.AssignerLib;
    using PRIRORA.CmdInterp;
    using PRIRORA.NetworkTypes;
    using PRIRORA.SolraLor.GenericControl;
    using PRIRORA.SolraLor.GenericControl.Diagnostics;
    using PRIRORA.SolraLor.Parameters;

    [Export(typeof(ICommand))]
    internal sealed class ParameterControllerCommand : ICommand
    {
        public ParameterControllerCommand()
        {
        }

        /// <summary>
        /// A new Cmd is built on every get, and each argument is keyed by one of the private
        /// constants below so Execute can read its value back under the same name.
        /// </summary>
        public CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "ParameterController",
                    "Lists parameter controllers within a specified scope.",
                    Execute,
                    new OptionalArgument(
                        paramUid,
                        "Show only controllers currently mapped to a particular parameter UID."),
                    new SwitchValueArgument(
                        'a',
                        regularity,
                        "Assigner regularity to scope by; ignored if specifying parameter UID."),
                    new SwitchValueArgument(
                        'r',
                        regular,
                        "Regular within the specified regularity; ignored if specifying parameter UID."),
                    new SwitchValueArgument(
                        'n',
                        name,
                        "Partial name to filter by (case sensitive)."),
                    new SwitchArgument(
                        'm',
                        mapped,
                        "Show only controllers that are currently mapped to a parameter."),
                    new SwitchArgument(
                        'p',
                        primary,
                        "Show only controllers that are designated as a primary state recaller."),
                    new SwitchArgument(
                        'v',
                        verbose,
                        "Whether to show verbose information instead of a summary."));
            }
        }

        private const string paramUid = "paramUid";
        private const string regularity = "regularity";
        private const string regular = "regular";
        private const string name = "name";
        private const string mapped = "mapped";
        private const string primary = "primary";
        private const string verbose = "verbose";

        private void Execute(UserArgumentValues args)
        {
            uint paramUid;
            // When paramUid parses as a uint, the regularity and regular switches are never read,
            // as the help text states.
            Dictionary<FunctionId, ParameterController> allControllers = args.GetUInt32ValueForArgument(ParameterControllerCommand.paramUid,
                                                  out paramUid)
                    ? GetControllersForParameter(paramUid)
                    : GetControllersInScope(args);

            // Null means the UID did not resolve and a message was already printed; an empty set
            // returns silently, without the "No controllers found." line.
            if (allControllers == null || allControllers.Count == 0)
            {
                return;
            }

            IEnumerable<KeyValuePair<FunctionId, ParameterController>> enumerable = allControllers.AsEnumerable();

            string namePart;
            if (args.GetValueForArgument(ParameterControllerCommand.name, out namePart))
            {
                // string.Contains is ordinal, so the match is case sensitive; for example "Gain"
                // does not match "gain".
                enumerable = enumerable.Where(s => s.Key.Name.Contains(namePart));
            }

            if (args.ArgumentIsPresent(ParameterControllerCommand.mapped))
            {
                // The mapped parameter is read through the IMapsToParameter interface, and
                // controllers with no parameter are dropped.
                enumerable = enumerable.Where(s => ((IMapsToParameter)s.Value).Parameter != null);
            }

            if (args.ArgumentIsPresent(ParameterControllerCommand.primary))
            {
                enumerable = enumerable.Where(s => s.Value.IsPrimaryParameterStateRecaller);
            }

            bool verbose = args.ArgumentIsPresent(ParameterControllerCommand.verbose);
            // GroupBy keeps regularities in the order they first appear and only sorts by Regular
            // inside each group. For example, the keys (B,2), (A,5), (B,1) come out as (B,1),
            // (B,2), (A,5).
            ParameterController[] parameterControllerArray = enumerable
                .GroupBy(s => s.Key.Regularity)
                .SelectMany(g => g.OrderBy(s => s.Key.Regular))
                .Select(s => s.Value)
                .ToArray();

            // This is reached when the source set was non-empty but the filters removed every
            // controller.
            if (parameterControllerArray.Length == 0)
            {
                Console.WriteLine("No controllers found.");
                return;
            }

            ParameterControllersPrinter.Print(parameterControllerArray, verbose);
        }

        private static Dictionary<FunctionId, ParameterController> GetControllersForParameter(uint paramUid)
        {
            Parameter parameter = Parameter.LookupByRuntimeUId(paramUid);

            // Returning null instead of an empty dictionary makes Execute stop without printing a
            // second message.
            if (parameter == null)
            {
                Console.WriteLine("Runtime UID does not resolve to a parameter.");
                return null;
            }

            // Function Ids must be unique here, because ToDictionary throws if two mapped
            // controllers share the same Id.
            return parameter.MappedObjects.OfType<ParameterController>().ToDictionary(c => c.GenericFunction.GenericAssignerFunction.Id);
        }

        private static Dictionary<FunctionId, ParameterController> GetControllersInScope(UserArgumentValues args)
        {
            // The predicate starts as match-all, so with neither switch given every controller is
            // returned.
            Func<FunctionId, bool> queryFunction = r => true;

            AssignerRegularity regularityValue;
            if (args.GetEnumValueForArgument(regularity,
                                               out regularityValue))
            {
                queryFunction = r => r.Regularity == regularityValue;
            }

            int regularValue;
            if (args.GetInt32ValueForArgument(regular,
                                            out regularValue))
            {
                // The previous predicate is copied into its own local so the new lambda calls it.
                // Capturing queryFunction directly would make the lambda call itself without end.
                Func<FunctionId, bool> queryFunctionTemp = queryFunction;

                queryFunction =
                    (r) => queryFunctionTemp(r) && r.Regular ==
                            regularValue;
            }

            return ParameterController.GetControllers(queryFunction);
        }
    }
}
