/*
 * Registers, through MEF export as an ICommand, a console command that lists parameter
 * controllers. ListControllers takes its controllers from one of two sources: those mapped to a
 * parameter found by runtime UID, or all controllers whose function id passes a regularity and
 * regular filter. It then narrows them by name, mapping and primary-recaller flags, orders them
 * and passes them to ParameterControllersPrinter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl {
    [Export(typeof(ICommand))]
    sealed class ParameterControllerCommand : ICommand {
        const string ParamUidArg = "paramUid";
        const string RegularityArg = "regularity";
        const string RegularArg = "regular";
        const string NameArg = "name";
        const string MappedArg = "mapped";
        const string PrimaryArg = "primary";
        const string VerboseArg = "verbose";
        public ParameterControllerCommand() { }
        public CmdBase Cmd => new Cmd(
            "ParameterController",
            "Lists parameter controllers within a specified scope.",
            ListControllers,
            new OptionalArgument(ParamUidArg, "Show only controllers currently mapped to a particular parameter UID."),
            new SwitchValueArgument('a', RegularityArg, "Assigner regularity to scope by; ignored if specifying parameter UID."),
            new SwitchValueArgument('r', RegularArg, "Regular within the specified regularity; ignored if specifying parameter UID."),
            new SwitchValueArgument('n', NameArg, "Partial name to filter by (case sensitive)."),
            new SwitchArgument('m', MappedArg, "Show only controllers that are currently mapped to a parameter."),
            new SwitchArgument('p', PrimaryArg, "Show only controllers that are designated as a primary state recaller."),
            new SwitchArgument('v', VerboseArg, "Whether to show verbose information instead of a summary.")
        );
        void ListControllers(UserArgumentValues args) {
            Dictionary<FunctionId, ParameterController> controllers;
            // A parameter UID takes precedence, so the regularity and regular switches are ignored
            // whenever it is given.
            if (args.GetUInt32ValueForArgument(ParamUidArg, out var paramUid)) controllers = GetControllersForParameter(paramUid);
            else controllers = GetControllersInScope(args);
            // Null means the UID lookup failed and its message is already printed; an empty source
            // also returns silently, whereas filters that remove everything print "No controllers
            // found." below.
            if (controllers == null || controllers.Count == 0) return;
            var filtered = controllers.AsEnumerable();
            // String.Contains is ordinal, so the name filter is case sensitive.
            if (args.GetValueForArgument(NameArg, out string name)) filtered = filtered.Where(pair => pair.Key.Name.Contains(name));
            // A controller counts as mapped only when its IMapsToParameter view has a non-null
            // Parameter.
            if (args.ArgumentIsPresent(MappedArg)) filtered = filtered.Where(pair => ((IMapsToParameter)pair.Value).Parameter != null);
            if (args.ArgumentIsPresent(PrimaryArg)) filtered = filtered.Where(pair => pair.Value.IsPrimaryParameterStateRecaller);
            var verbose = args.ArgumentIsPresent(VerboseArg);
            // Groups appear in the order each regularity is first met in the dictionary, not
            // sorted, and only within a group are entries sorted by Regular. For example, keys
            // (A,3), (B,1), (A,1) come out as A1, A3, B1.
            var result = filtered.GroupBy(pair => pair.Key.Regularity)
            .SelectMany(group => group.OrderBy(pair => pair.Key.Regular))
            .Select(pair => pair.Value)
            .ToArray();
            if (result.Length == 0) Console.WriteLine("No controllers found.");
            else ParameterControllersPrinter.Print(result, verbose);
        }

        static Dictionary<FunctionId, ParameterController> GetControllersForParameter(uint paramUid) {
            var parameter = Parameter.LookupByRuntimeUId(paramUid);
            if (parameter == null) {
                Console.WriteLine("Runtime UID does not resolve to a parameter.");
                return null;
            }
            // Keys are the assigner function ids, so ToDictionary throws if two mapped controllers
            // share the same id.
            return parameter.MappedObjects.OfType<ParameterController>().ToDictionary(controller => ((AssignableFunction)controller.GenericFunction.GenericAssignerFunction).Id);
        }
        static Dictionary<FunctionId, ParameterController> GetControllersInScope(UserArgumentValues args) {
            // The default filter accepts every id, so with no switches the whole set of
            // controllers is listed.
            Func<FunctionId, bool> filter = id => true;
            if (args.GetEnumValueForArgument<AssignerRegularity>(RegularityArg, out var regularity))
                filter = id => id.Regularity == regularity;
            if (args.GetInt32ValueForArgument(RegularArg, out var regular)) {
                // The previous filter is copied to a local first, because a lambda that called
                // filter itself would see the reassigned variable and recurse endlessly.
                var scopeFilter = filter;
                filter = id => scopeFilter(id) && id.Regular == regular;
            }
            return ParameterController.GetControllers(filter);
        }
    }
}
