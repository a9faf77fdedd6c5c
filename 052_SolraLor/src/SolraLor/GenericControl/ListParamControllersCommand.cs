/*
 * Defines a console command that lists parameter controllers, found either through the parameter
 * they are mapped to or through an assigner regularity and regular. DeployFunction uses one of two
 * lookups, depending on whether the parameter UID argument parses. It then narrows the resulting
 * dictionary by name, mapping and primary-recaller switches, orders the entries and passes the
 * array to ParameterControllersPrinter. Every filter is built fresh from the user's arguments on
 * each call, so no state is kept between runs.
 */
using System;
using System.Collections.Generic;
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
    /// The MEF Export attribute makes this class discoverable as an ICommand.
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(ICommand))]
    sealed class ListParamControllersCommand : ICommand
    {
        public ListParamControllersCommand() { }

        private const string kArgParamUID = "paramUid";
        private const string kArgAssigner = "regularity";
        private const string kArgRegular = "regular";
        private const string kArgName = "name";
        private const string kArgIsMapped = "mapped";
        private const string kArgIsStateRecaller = "primary";
        private const string kArgVerbose = "verbose";

        public CmdBase Cmd
        {
            get
            {
                // A new Cmd is built on each access, and the argument names given here must match
                // the constants that DeployFunction reads back.
                return new Cmd(
                    "ParameterController",
                    "Lists parameter controllers within a specified scope.",
                    DeployFunction,
                    new OptionalArgument(kArgParamUID, "Show only controllers currently mapped to a particular parameter UID."),
                    new SwitchValueArgument('a', kArgAssigner, "Assigner regularity to scope by; ignored if specifying parameter UID."),
                    new SwitchValueArgument('r', kArgRegular, "Regular within the specified regularity; ignored if specifying parameter UID."),
                    new SwitchValueArgument('n', kArgName, "Partial name to filter by (case sensitive)."),
                    new SwitchArgument('m', kArgIsMapped, "Show only controllers that are currently mapped to a parameter."),
                    new SwitchArgument('p', kArgIsStateRecaller, "Show only controllers that are designated as a primary state recaller."),
                    new SwitchArgument('v', kArgVerbose, "Whether to show verbose information instead of a summary.")
                );
            }
        }

        void DeployFunction(UserArgumentValues args)
        {
            uint paramId;
            // When the UID parses as a uint, the -a and -r scope switches are never consulted, as
            // their help text says.
            Dictionary<FunctionId, ParameterController> controllers =
                args.GetUInt32ValueForArgument(kArgParamUID, out paramId)
                ? ListDeployment(paramId)
                : TestNode(args);

            // A null here comes from ListDeployment after it has already reported an unresolved
            // UID, and an empty lookup ends silently without the "No controllers found" message.
            if (controllers == null || controllers.Count == 0)
            {
                return;
            }

            IEnumerable<KeyValuePair<FunctionId, ParameterController>> result = controllers.AsEnumerable();
            string name;
            if (args.GetValueForArgument(kArgName, out name))
            {
                result = result.Where(x => x.Key.Name.Contains(name));
            }

            if (args.ArgumentIsPresent(kArgIsMapped))
            {
                // Each controller is cast to IMapsToParameter to read its Parameter, and a null
                // Parameter counts as unmapped.
                result = result.Where(x => ((IMapsToParameter)x.Value).Parameter != null);
            }
            if (args.ArgumentIsPresent(kArgIsStateRecaller))
            {
                result = result.Where(x => x.Value.IsPrimaryParameterStateRecaller);
            }

            bool verbose = args.ArgumentIsPresent(kArgVerbose);

            // GroupBy keeps groups in the order their regularity first appears rather than sorting
            // them, and only Regular is sorted within a group. For example, keys (B,2),(A,5),(B,1)
            // come out as (B,1),(B,2),(A,5).
            ParameterController[] controllersArr = result
                .GroupBy(x => x.Key.Regularity) // Group to simulate the proper sorting.
                .SelectMany(group => group.OrderBy(x => x.Key.Regular))
                .Select(x => x.Value)
                .ToArray();

            // The filters can empty a non-empty dictionary, and this is the only path that prints
            // a "not found" message.
            if (controllersArr.Length == 0)
            {
                Console.WriteLine("No controllers found.");
                return;
            }

            ParameterControllersPrinter.Print(controllersArr, verbose);
        }

        static Dictionary<FunctionId, ParameterController> ListDeployment(uint paramUid)
        {
            Parameter param = Parameter.LookupByRuntimeUId(paramUid);
            if (param == null)
            {
                Console.WriteLine("Runtime UID does not resolve to a parameter.");
                return null;
            }
            // Keys are the Id of each controller's assigner function, and ToDictionary throws if
            // two controllers share one.
            return param.MappedObjects.OfType<ParameterController>().ToDictionary(x => ((AssignableFunction)x.GenericFunction.GenericAssignerFunction).Id);
        }

        static Dictionary<FunctionId, ParameterController> TestNode(UserArgumentValues args)
        {
            AssignerRegularity regularity;
            // The predicate starts by accepting every FunctionId, and each switch that parses
            // wraps it in a further condition.
            Func<FunctionId, bool> predicate = x => true;
            if (args.GetEnumValueForArgument(kArgAssigner, out regularity))
            {
                predicate = x => x.Regularity == regularity;
            }
            int regular;
            if (args.GetInt32ValueForArgument(kArgRegular, out regular))
            {
                // The old predicate is copied into a local first because the lambda captures
                // variables. Calling predicate inside its own replacement would recurse forever.
                Func<FunctionId, bool> previous = predicate;
                predicate = x => previous(x) && x.Regular == regular;
            }
            return ParameterController.GetControllers(predicate);
        }
    }
}
