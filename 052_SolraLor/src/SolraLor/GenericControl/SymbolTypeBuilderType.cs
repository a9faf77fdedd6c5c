/*
 * Console command "ParameterController" that lists parameter controllers, exported for the command
 * importer. A parsable `paramUid` selects the controllers mapped to that parameter. Otherwise the
 * controllers are scoped by regularity and regular. Name, mapped and primary switches then narrow
 * the set, and the result is grouped by regularity, ordered by regular, and printed as a summary
 * or in verbose form.
 */
using PRIRORA.CmdInterp;
using System.Linq;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.AssignerLib;

namespace SolraLor.GenericControl
{
    [System.ComponentModel.Composition.Export(typeof(ICommand))]
    internal sealed class SymbolTypeBuilderType : ICommand
    {
        #region Commands

        /// <summary>
        /// These names link the argument definitions in `Cmd` to the lookups in `ListControllers`
        /// and `GetControllersInScope`; renaming one side alone breaks the lookup.
        /// </summary>
        private const string ParamUidArgument = "paramUid";
        private const string RegularityArgument = "regularity";
        private const string RegularArgument = "regular";
        private const string NameArgument = "name";
        private const string MappedArgument = "mapped";
        private const string PrimaryArgument = "primary";
        private const string VerboseArgument = "verbose";

        #endregion

        #region  Constructors

        public SymbolTypeBuilderType()
        {
        }
		
		#endregion

        /// <summary>
        /// Each read builds a new command object with `ListControllers` as its handler.
        /// </summary>
        public CmdBase Cmd
        {
            get
            {
                return new PRIRORA.CmdInterp.Cmd(
                    "ParameterController",
                    "Lists parameter controllers within a specified scope.",
                    ListControllers,

                    new OptionalArgument(
                        ParamUidArgument,
                        "Show only controllers currently mapped to a particular parameter UID."
                        ),

                    new SwitchValueArgument(
                        'a',
                        RegularityArgument,
                        "Assigner regularity to scope by; ignored if specifying parameter UID."
                        ),

                    new SwitchValueArgument(
                        'r',
                        RegularArgument,
                        "Regular within the specified regularity; ignored if specifying parameter UID."
                        ),

                    new SwitchValueArgument(
                        'n',
                        NameArgument,
                        "Partial name to filter by (case sensitive)."
                        ),

                  new SwitchArgument(
                        'm',
                        MappedArgument,
                        "Show only controllers that are currently mapped to a parameter."
                        ),

                  new SwitchArgument(
                        'p',
                        PrimaryArgument,
                        "Show only controllers that are designated as a primary state recaller."
                        ),

                  new SwitchArgument(
                        'v',
                        VerboseArgument,
                        "Whether to show verbose information instead of a summary."
                        )

                    );
            }
        }

        private void ListControllers(UserArgumentValues args)
        {
            uint runtimeUid;

            // A `paramUid` that parses takes precedence, and the regularity and regular arguments
            // are then not read at all.
            var allControllers = 
                    args.GetUInt32ValueForArgument(ParamUidArgument, out runtimeUid)
                        ? GetControllersForParameter(runtimeUid)
                        : GetControllersInScope(args);

            // Null follows an unresolved UID, whose message is already printed; an empty set
            // returns without printing anything.
            if (allControllers == null || allControllers.Count == 0)
                return;

            var query = allControllers.AsEnumerable();

            #region  Name

            string nameContains;
            // `string.Contains` compares ordinally, so "Gain" does not match "gain".
            if (args.GetValueForArgument(NameArgument, out nameContains))
                query = query.Where(kvp => kvp.Key.Name.Contains(nameContains));

            #endregion
            #region  Mapped

            if (args.ArgumentIsPresent(MappedArgument))
                query = query.Where(kvp => !(((IMapsToParameter)kvp.Value).Parameter == null));

            #endregion
            #region  Primary Parameter State Recaller

            if (args.ArgumentIsPresent(PrimaryArgument))
                query = query.Where(kvp => kvp.Value.IsPrimaryParameterStateRecaller);

            #endregion

            var printVerbose = args.ArgumentIsPresent(VerboseArgument);

            // `GroupBy` keeps groups in the order their regularity first appears, and each group
            // is sorted by `Regular`. For example, regulars (A,3),(B,1),(A,1) come out as
            // (A,1),(A,3),(B,1).
            var parameterControllers =
                            query.GroupBy(kvp => kvp.Key.Regularity)
                                .SelectMany(g => from kvp
                                                       in g
                                                 orderby kvp.Key.Regular
                                                 select kvp)
                                .Select(kvp => kvp.Value).ToArray();

            // Reached when the switches above removed every controller.
            if (parameterControllers.Length == 0)
            {
                Console.WriteLine("No controllers found.");
                return;
            }

            ParameterControllersPrinter.Print(parameterControllers, printVerbose);
        }

        private static Dictionary<FunctionId, ParameterController> GetControllersForParameter (uint runtimeUid)
        {
            var parameterComponent = PRIRORA.SolraLor.Parameters.Parameter.LookupByRuntimeUId(runtimeUid);

            if (parameterComponent == null)
            {
                Console.WriteLine("Runtime UID does not resolve to a parameter.");
                return null;
            }

            // Only mapped objects that are `ParameterController`s are kept.
            var controllerComponents = parameterComponent.MappedObjects.OfType<ParameterController>();

            // Keys are the assigner ids; two controllers with the same id make `ToDictionary`
            // throw `ArgumentException`.
            return controllerComponents.ToDictionary(c => ((AssignableFunction)c.GenericFunction.GenericAssignerFunction).Id);
        }

        private static Dictionary<FunctionId, ParameterController> GetControllersInScope (UserArgumentValues args)
        {
            // With no arguments, the filter accepts every function id.
            Func<FunctionId, bool> regularityFilter = _ => true;
            
            AssignerRegularity argument;

            if (args.GetEnumValueForArgument(RegularityArgument, out argument))
            {
                regularityFilter = d => d.Regularity == argument;
            }

            int regularRequired;

            if (args.GetInt32ValueForArgument(RegularArgument, out regularRequired))
            {
                // The previous filter is captured in a local so the new lambda calls it rather
                // than itself. For example, "-a X -r 3" keeps ids with regularity X and regular 3,
                // while "-r 3" alone keeps regular 3 in any regularity.
                var innerFilter = regularityFilter;

                regularityFilter = d => innerFilter(d) && d.Regular == regularRequired;
            }

            return ParameterController.GetControllers(regularityFilter);
        }
    }
}
