/*
 * Provides a console command, exported through MEF as an ICommand, that lists parameter
 * controllers. When a parameter UID is given, it takes the controllers mapped to that parameter;
 * otherwise it asks ParameterController for those matching optional regularity and regular
 * filters. The result is narrowed by name, mapped and primary switches, grouped by regularity and
 * ordered by regular, then passed to ParameterControllersPrinter.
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
    internal sealed class ParameterControllerCommand : ICommand {
        /// <summary>
        /// Builds a fresh Cmd on every get, binding the argument names below to ListControllers as
        /// the handler.
        /// </summary>
        public CmdBase Cmd {
            get {
                return new Cmd(
                    "ParameterController",
                    "Lists parameter controllers within a specified scope.",
                    ListControllers,
                    new OptionalArgument(ParamUidArgument, "Show only controllers currently mapped to a particular parameter UID."),
                    new SwitchValueArgument('a', RegularityArgument, "Assigner regularity to scope by; ignored if specifying parameter UID."),
                    new SwitchValueArgument('r', RegularArgument, "Regular within the specified regularity; ignored if specifying parameter UID."),
                    new SwitchValueArgument('n', NameArgument, "Partial name to filter by (case sensitive)."),
                    new SwitchArgument('m', MappedArgument, "Show only controllers that are currently mapped to a parameter."),
                    new SwitchArgument('p', PrimaryArgument, "Show only controllers that are designated as a primary state recaller."),
                    new SwitchArgument('v', VerboseArgument, "Whether to show verbose information instead of a summary.")
                );
            }
        }

        /// <summary>
        /// These names link the Cmd declaration to the lookups in ListControllers and
        /// GetControllersInScope, so each pair must match exactly.
        /// </summary>
        private const string ParamUidArgument = "paramUid";
        private const string RegularityArgument = "regularity";
        private const string RegularArgument = "regular";
        private const string NameArgument = "name";
        private const string MappedArgument = "mapped";
        private const string PrimaryArgument = "primary";
        private const string VerboseArgument = "verbose";

        private void ListControllers( UserArgumentValues args ) {
            IEnumerable<KeyValuePair<FunctionId, ParameterController>> controllers;

            uint paramUid;
            // A UID takes precedence, so regularity and regular are not read when it is present.
            if( args.GetUInt32ValueForArgument(
                    ParamUidArgument,
                    out paramUid ) ) {
                controllers = GetControllersForParameter( paramUid );
            } else {
                controllers = GetControllersInScope( args );
            }

            // An unresolved UID (null) or an empty scope returns here without printing "No
            // controllers found."
            if( controllers == null || !controllers.Any() ) {
                return;
            }

            IEnumerable<KeyValuePair<FunctionId, ParameterController>> filteredControllers = controllers.AsEnumerable();

            string name;
            if( args.GetValueForArgument(
                    NameArgument,
                    out name ) ) {
                // Contains is an ordinal, case-sensitive match on the function Id's name.
                filteredControllers = filteredControllers.Where( o => o.Key.Name.Contains( name ) );
            }

            if( args.ArgumentIsPresent( MappedArgument ) ) {
                // The cast expects every listed controller to implement IMapsToParameter; a null
                // Parameter means the controller is unmapped.
                filteredControllers = filteredControllers.Where( o => ( (IMapsToParameter)o.Value ).Parameter != null );
            }

            if( args.ArgumentIsPresent( PrimaryArgument ) ) {
                filteredControllers = filteredControllers.Where( o => o.Value.IsPrimaryParameterStateRecaller );
            }

            bool verbose = args.ArgumentIsPresent( VerboseArgument );

            // GroupBy keeps groups in the order each regularity first appears rather than sorting
            // them, and only regulars are sorted within a group. For example, the entries (A,3),
            // (B,1), (A,2) print as A2, A3, B1. The lazy filters above run once, here, when
            // ToArray is called.
            ParameterController[] sortedControllers =
                filteredControllers.GroupBy( o => o.Key.Regularity ).SelectMany( o => o.OrderBy( p => p.Key.Regular ) ).Select( o => o.Value ).ToArray();

            if( sortedControllers.Length == 0 ) {
                Console.WriteLine( "No controllers found." );
                return;
            }

            ParameterControllersPrinter.Print( sortedControllers, verbose );
        }

        private static Dictionary<FunctionId, ParameterController> GetControllersForParameter( uint paramUid ) {
            Parameter parameter = Parameter.LookupByRuntimeUId( paramUid );

            if( parameter == null ) {
                Console.WriteLine( "Runtime UID does not resolve to a parameter." );
                return null;
            }

            // Keys are the Id of each controller's assigner function, so two controllers sharing
            // an Id would make ToDictionary throw.
            return parameter.MappedObjects
                            .OfType<ParameterController>()
                            .ToDictionary( o => ( (AssignableFunction)o.GenericFunction.GenericAssignerFunction ).Id );
        }

        private static Dictionary<FunctionId, ParameterController> GetControllersInScope( UserArgumentValues args ) {
            // Starts by accepting every Id, so with neither switch given, all controllers are
            // returned.
            Func<FunctionId, bool> filter = o => true;

            AssignerRegularity requestedRegularity;
            if( args.GetEnumValueForArgument( RegularityArgument, out requestedRegularity ) ) {
                filter = o => o.Regularity == requestedRegularity;
            }

            int requestedRegular;
            if( args.GetInt32ValueForArgument( RegularArgument, out requestedRegular ) ) {
                // The current filter is copied into a local so that the new lambda calls the
                // earlier predicate rather than itself. For example, "-a X -r 2" yields Regularity
                // == X and Regular == 2, while "-r 2" alone matches regular 2 in any regularity.
                Func<FunctionId, bool> regularityFilter = filter;
                filter = o => regularityFilter( o ) && o.Regular == requestedRegular;
            }

            return ParameterController.GetControllers( filter );
        }
    }
}
