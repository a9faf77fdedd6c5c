/*
 * A console command, exported through MEF as an ICommand, that lists parameter controllers.
 * Execute picks a source, either the controllers mapped to one parameter UID or every controller
 * passing a regularity/regular filter, then narrows it by name substring, mapped state and primary
 * recaller flag, orders it and hands it to ParameterControllersPrinter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    [Export(typeof(ICommand))]
    internal sealed class ParameterControllerCommand : ICommand
    {
        #region Arg/Value names
        private const string ParamUidArg = "paramUid";
        private const string RegularityArg = "regularity";
        private const string RegularArg = "regular";
        private const string NameArg = "name";
        private const string MappedArg = "mapped";
        private const string PrimaryArg = "primary";
        private const string VerboseArg = "verbose";
        #endregion

        /// <summary>
        /// Cmd builds a new command object each time it is read, binding Execute and the argument
        /// definitions named by the constants above.
        /// </summary>
        public CmdBase Cmd => new Cmd("ParameterController", "Lists parameter controllers within a specified scope.",
                                      Execute,
                                      new OptionalArgument(ParamUidArg, "Show only controllers currently mapped to a particular parameter UID."),
                                      new SwitchValueArgument('a', RegularityArg, "Assigner regularity to scope by; ignored if specifying parameter UID."),
                                      new SwitchValueArgument('r', RegularArg, "Regular within the specified regularity; ignored if specifying parameter UID."),
                                      new SwitchValueArgument('n', NameArg, "Partial name to filter by (case sensitive)."),
                                      new SwitchArgument('m', MappedArg, "Show only controllers that are currently mapped to a parameter."),
                                      new SwitchArgument('p', PrimaryArg, "Show only controllers that are designated as a primary state recaller."),
                                      new SwitchArgument('v', VerboseArg, "Whether to show verbose information instead of a summary."));

        private void Execute(UserArgumentValues args)
        {
            // A parseable paramUid takes priority, so regularity and regular are ignored in that
            // case.
            Dictionary<FunctionId, ParameterController> controllers = args.GetUInt32ValueForArgument(ParamUidArg, out uint runtimeUId) ?
                GetControllersForParameter(runtimeUId) : GetControllersInScope(args);
            // A missing parameter returns null after its own message; an empty source returns with
            // nothing printed.
            if (controllers == null || controllers.Count == 0)
            {
                return;
            }
            IEnumerable<KeyValuePair<FunctionId, ParameterController>> filtered = controllers.AsEnumerable();
            if (args.GetValueForArgument(NameArg, out string namePart))
            {
                filtered = filtered.Where(kv => kv.Key.Name.Contains(namePart));
            }
            if (args.ArgumentIsPresent(MappedArg))
            {
                // Every controller is cast to IMapsToParameter here.
                filtered = filtered.Where(kv => ((IMapsToParameter)kv.Value).Parameter != null);
            }
            if (args.ArgumentIsPresent(PrimaryArg))
            {
                filtered = filtered.Where(kv => kv.Value.IsPrimaryParameterStateRecaller);
            }
            bool isVerbose = args.ArgumentIsPresent(VerboseArg);
            // Groups appear in the order their regularity is first met, and each group is sorted
            // by regular; for example, regularity A regulars 3 and 1 then B 2 print as A1, A3, B2.
            ParameterController[] extracted = filtered.GroupBy(kv => kv.Key.Regularity).SelectMany(grouping => grouping.OrderBy(kv => kv.Key.Regular)).Select(kv => kv.Value).ToArray();
            // Reached only when the filters remove every controller.
            if (extracted.Length == 0)
            {
                Console.WriteLine("No controllers found.");
                return;
            }
            ParameterControllersPrinter.Print(extracted, isVerbose);
        }

        private static Dictionary<FunctionId, ParameterController> GetControllersForParameter(uint runtimeUId)
        {
            Parameter parameter = Parameter.LookupByRuntimeUId(runtimeUId);
            if (parameter == null)
            {
                Console.WriteLine("Runtime UID does not resolve to a parameter.");
                return null;
            }
            // Keys come from each controller's assigner function cast to AssignableFunction;
            // ToDictionary throws if two controllers share an id.
            return parameter.MappedObjects.OfType<ParameterController>().ToDictionary(pc => ((AssignableFunction)pc.GenericFunction.GenericAssignerFunction).Id);
        }

        private static Dictionary<FunctionId, ParameterController> GetControllersInScope(UserArgumentValues userArgumentValues)
        {
            // Accept everything unless a regularity or regular argument narrows it.
            Func<FunctionId, bool> filter = _ => true;

            if (userArgumentValues.GetEnumValueForArgument(RegularityArg, out AssignerRegularity regularity))
            {
                filter = id => id.Regularity == regularity;
            }
            if (userArgumentValues.GetInt32ValueForArgument(RegularArg, out int regular))
            {
                // The old filter is copied first; a lambda calling filter directly would read the
                // variable after reassignment and recurse into itself.
                Func<FunctionId, bool> previous = filter;
                filter = id => previous(id) && id.Regular == regular;
            }

            return ParameterController.GetControllers(filter);
        }
    }
}
