/*
 * Implements a console command that lists parameter controllers. When a parameter runtime UID is
 * given, it starts from the controllers mapped to that parameter; otherwise it starts from every
 * controller whose id matches the optional regularity and regular switches. The optional name,
 * mapped and primary filters then narrow that set. The result is ordered by regular within each
 * regularity group and handed to the printer as a summary or in verbose form.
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
    internal sealed class ShowParameterControllers : ICommand {
        #region ICommand Implementation

        /// <summary>
        /// Builds a new Cmd on every access and binds Execute as its handler. Each argument is
        /// registered under a key constant that Execute and GetControllersInScope later use to read
        /// it back.
        /// </summary>
        public CmdBase Cmd {
            get {
                return new Cmd(
                    "ParameterController",
                    "Lists parameter controllers within a specified scope.",
                    Execute,
                    new OptionalArgument(
                        ParamUidArgument,
                        "Show only controllers currently mapped to a particular parameter UID."),
                    new SwitchValueArgument('a', RegularityArgument, "Assigner regularity to scope by; ignored if specifying parameter UID."),
                    new SwitchValueArgument('r', RegularArgument, "Regular within the specified regularity; ignored if specifying parameter UID."),
                    new SwitchValueArgument('n', NameArgument, "Partial name to filter by (case sensitive)."),
                    new SwitchArgument('m', MappedArgument, "Show only controllers that are currently mapped to a parameter."),
                    new SwitchArgument('p', PrimaryArgument, "Show only controllers that are designated as a primary state recaller."),
                    new SwitchArgument('v', VerboseArgument, "Whether to show verbose information instead of a summary.")
                );
            }
        }

        private void Execute(UserArgumentValues args) {
            uint h;
            // If the UID argument parses as a uint, GetControllersInScope is never called, so the
            // -a and -r switches have no effect.
            Dictionary<FunctionId, ParameterController> i = args.GetUInt32ValueForArgument(ParamUidArgument, out h)
                                                           ? GetControllersForParameter(h)
                                                           : GetControllersInScope(args);
            // Null means the UID lookup failed and already printed its message. An empty starting
            // set returns silently, without the "No controllers found." line.
            if (i == null || i.Count == 0) {
                return;
            }

            // The filters below compose lazily and are only evaluated by the ToArray call.
            var j = i.AsEnumerable();
            string name;
            if (args.GetValueForArgument(NameArgument, out name)) {
                // string.Contains compares ordinally, which is why the name filter is case
                // sensitive.
                j = j.Where(pair => pair.Key.Name.Contains(name));
            }
            if (args.ArgumentIsPresent(MappedArgument)) {
                j = j.Where(pair =>
                    ((IMapsToParameter)pair.Value).Parameter != null);
            }
            if (args.ArgumentIsPresent(PrimaryArgument)) {
                j = j.Where(pair => pair.Value.IsPrimaryParameterStateRecaller);
            }

            bool k = args.ArgumentIsPresent(VerboseArgument);
            // GroupBy orders groups by the first appearance of each regularity in the enumeration,
            // not by value. For example, keys (B,2),(A,5),(B,1) come out as B1, B2, A5.
            var l = j.GroupBy(pair => pair.Key.Regularity).
                      SelectMany      (group => group.OrderBy(pair => pair.Key.Regular)).
                      Select          (pair => pair.Value).
                      ToArray         ();
            // Reached when the name, mapped or primary filters removed every controller.
            if (l.Length == 0) {
                Console.WriteLine("No controllers found.");
                return;
            }

            ParameterControllersPrinter.Print(l, k);
        }

        private static Dictionary<FunctionId, ParameterController> GetControllersForParameter(uint runtimeUid) {
            Parameter parameter = Parameter.LookupByRuntimeUId(runtimeUid);
            if (parameter == null) {
                Console.WriteLine("Runtime UID does not resolve to a parameter.");
                return null;
            }

            return
                parameter.MappedObjects.
                    OfType    <ParameterController>().
                    ToDictionary(controller => ((AssignableFunction)controller.GenericFunction.GenericAssignerFunction).Id);
        }

        private static Dictionary<FunctionId, ParameterController> GetControllersInScope(UserArgumentValues args) {
            // Starts as an accept-all predicate, and each switch that is present narrows it.
            Func<FunctionId, bool> h = id => true;
            AssignerRegularity i;
            if (args.GetEnumValueForArgument(RegularityArgument, out i)) {
                h = id => id.Regularity == i;
            }

            int j;
            if (args.GetInt32ValueForArgument(RegularArgument, out j)) {
                // Copies the current predicate so the new lambda calls the earlier one. Reading h
                // directly would make it call itself endlessly.
                var k = h;
                // With only -r 3 given, this matches regular 3 in every regularity. With -a X -r
                // 3, both conditions must hold.
                h = id => k(id) && id.Regular == j;
            }

            return ParameterController.GetControllers(h);
        }

        #endregion ICommand Implementation

        private const string ParamUidArgument       = "paramUid";
        private const string RegularityArgument   = "regularity";
        private const string RegularArgument      = "regular";
        private const string NameArgument       = "name";
        private const string MappedArgument       = "mapped";
        private const string PrimaryArgument    = "primary";
        private const string VerboseArgument    = "verbose";
    }
}
