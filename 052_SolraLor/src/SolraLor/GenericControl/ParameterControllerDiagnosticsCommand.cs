/*
 * Implements a console diagnostic command, exported through MEF as an ICommand, that lists
 * parameter controllers. Execute first builds a dictionary keyed by FunctionId, taken either from
 * one parameter's mapped objects when a UID is given, or from ParameterController.GetControllers
 * with a predicate composed from the regularity and regular switches. It then narrows that set
 * lazily by the name, mapped and primary switches, orders it, and passes the array to
 * ParameterControllersPrinter. The small filter classes receive argument values directly into
 * their fields through out parameters, so that their Matches methods can serve as delegates.
 */
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.GenericFunction.Mapping;
using PRIRORA.GenericFunction.Mapping.Metadata;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestSeverity;
using PRIRORA.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace SolraLor.GenericControl
{
    [Export(typeof(ICommand))]
    sealed class ParameterControllerDiagnosticsCommand : ICommand
    {
        const string paramUidArg = "paramUid";

        const string regularityArg = "regularity";
        const string regularArg = "regular";
        const string nameArg = "name";
        const string mappedArg = "mapped";
        const string primaryArg = "primary";
        const string verboseArg = "verbose";

        public ParameterControllerDiagnosticsCommand() { }

        public CmdBase Cmd
        {
            get
            {
                return new Cmd("ParameterController", "Lists parameter controllers within a specified scope.",
                               Execute,
                               new OptionalArgument(paramUidArg, "Show only controllers currently mapped to a particular parameter UID."),
                               new SwitchValueArgument('a', regularityArg, "Assigner regularity to scope by; ignored if specifying parameter UID."),
                               new SwitchValueArgument('r', regularArg, "Regular within the specified regularity; ignored if specifying parameter UID."),
                               new SwitchValueArgument('n', nameArg, "Partial name to filter by (case sensitive)."),
                               new SwitchArgument('m', mappedArg, "Show only controllers that are currently mapped to a parameter."),
                               new SwitchArgument('p', primaryArg, "Show only controllers that are designated as a primary state recaller."),
                               new SwitchArgument('v', verboseArg, "Whether to show verbose information instead of a summary.")
                              );
            }
        }

        void Execute(UserArgumentValues args)
        {
            NameFilter nameFilter = new NameFilter();
            // A parsed UID takes precedence, so the regularity and regular switches are never read
            // in that case.
            Dictionary<FunctionId, ParameterController> controllers = args.GetUInt32ValueForArgument(paramUidArg, out uint paramUid)
                                                                          ? GetControllersForParameter(paramUid)
                                                                          : GetControllersInScope(args);
            // Null means the UID lookup failed and its message is already printed. An empty
            // dictionary returns silently without printing "No controllers found".
            if (controllers == null || controllers.Count == 0)
                return;

            IEnumerable<KeyValuePair<FunctionId, ParameterController>> filtered = controllers.AsEnumerable();
            // The Where is added only when a name was supplied, so Matches never runs with an
            // unset name.
            if (args.GetValueForArgument(nameArg, out nameFilter.name))
                filtered = filtered.Where(nameFilter.Matches);
            if (args.ArgumentIsPresent(mappedArg))
                filtered = filtered.Where(pRow => ((IMapsToParameter)pRow.Value).Parameter != null);
            if (args.ArgumentIsPresent(primaryArg))
                filtered = filtered.Where(pRow => pRow.Value.IsPrimaryParameterStateRecaller);

            bool                        verbose = args.ArgumentIsPresent(verboseArg);
            // GroupBy keeps groups in the order each regularity first appears, not sorted by
            // regularity, and sorts by Regular only inside a group. For example, keys
            // (B,2),(A,5),(B,1) come out as B1, B2, A5. The deferred Where filters only run when
            // ToArray enumerates.
            ParameterController[] sortedControllers = filtered.GroupBy(pRow => pRow.Key.Regularity)
                                                              .SelectMany(pGroup => pGroup.OrderBy(pRow => pRow.Key.Regular))
                                                              .Select    (pRow => pRow.Value)
                                                              .ToArray   ();

            // Reached when controllers existed but every one was filtered out.
            if (sortedControllers.Length == 0)
            {
                Console.WriteLine("No controllers found.");
                return;
            }
            ParameterControllersPrinter.Print(sortedControllers, verbose);
        }

        static Dictionary<FunctionId, ParameterController> GetControllersForParameter (uint paramUid)
        {
            Parameter pParameter = Parameter.LookupByRuntimeUId(paramUid);
            if (pParameter == null)
            {
                Console.WriteLine("Runtime UID does not resolve to a parameter.");
                return null;
            }
            // ToDictionary throws if two mapped controllers share the same function Id.
            return pParameter.MappedObjects.OfType<ParameterController>().ToDictionary(pController => pController.GenericFunction.GenericAssignerFunction.Id);
        }

        static Dictionary<FunctionId, ParameterController> GetControllersInScope (UserArgumentValues args)
        {
            ScopeFilter pScope = new ScopeFilter();
            // With neither switch present, every function is accepted.
            Func<FunctionId, bool> pFilter = AnyFunction;

            if (args.GetEnumValueForArgument<AssignerRegularity>(regularityArg, out pScope.regularity))
                pFilter = pScope.Matches;
            // RegularFilter wraps whatever predicate exists so far. With only -r 3, any regularity
            // with Regular 3 matches; with -a and -r, both conditions must hold.
            if (args.GetInt32ValueForArgument(regularArg, out pScope.regular))
                pFilter = new RegularFilter { scope = pScope, inner = pFilter }.Matches;
            return ParameterController.GetControllers(pFilter);
        }

        static bool AnyFunction (FunctionId functionId) => true;

        sealed class NameFilter
        {
            public string name;

            /// <summary>
            /// string.Contains is an ordinal comparison, which is what makes the filter case
            /// sensitive.
            /// </summary>
            internal bool Matches (KeyValuePair<FunctionId, ParameterController> row) => row.Key.Name.Contains(name);
        }

        sealed class ScopeFilter
        {
            public AssignerRegularity regularity;
            public int regular;

            internal bool Matches (FunctionId functionId) => functionId.Regularity == regularity;
        }

        sealed class RegularFilter
        {
            public Func<FunctionId, bool>           inner;
            public ScopeFilter scope;

            /// <summary>
            /// The regular value is read from the shared ScopeFilter, which the parser filled
            /// before this delegate runs.
            /// </summary>
            internal bool Matches (FunctionId functionId) => inner(functionId) && functionId.Regular == scope.regular;
        }
    }
}
