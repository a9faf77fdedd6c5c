/*
 * MEF exports this diagnostic "ParameterController" command; GenericControlBootstrap imports it
 * and places it under the GenericControl command level. The command first picks a source. With a
 * paramUid, the source is the controllers mapped to that parameter; without one, it is every
 * controller matching the regularity and regular switches. The name, mapped and primary filters
 * then narrow the set. Results are grouped by assigner regularity, ordered by regular within each
 * group, and printed as a summary or in verbose form by ParameterControllersPrinter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    [Export( typeof( ICommand ) )]
    internal sealed class ParameterControllerCommand : ICommand
    {
        /// <summary>
        /// These names are used both to declare the arguments and to read their values back in
        /// ListControllers. The two uses must stay in step.
        /// </summary>
        private const string ParamUidArgument = "paramUid";
        private const string RegularityArgument = "regularity";
        private const string RegularArgument = "regular";
        private const string NameArgument = "name";
        private const string MappedArgument = "mapped";
        private const string PrimaryArgument = "primary";
        private const string VerboseArgument = "verbose";
        #region ICommand Members

        public CmdBase Cmd
        {
            get
            {
                // Each read of Cmd builds a new command object. The bootstrap reads it once.
                return new Cmd(
                    "ParameterController",
                    "Lists parameter controllers within a specified scope.",
                    ListControllers,
                    new OptionalArgument(
                        ParamUidArgument,
                        "Show only controllers currently mapped to a particular parameter UID." ),
                    new SwitchValueArgument(
                        'a',
                        RegularityArgument,
                        "Assigner regularity to scope by; ignored if specifying parameter UID." ),
                    new SwitchValueArgument(
                        'r',
                        RegularArgument,
                        "Regular within the specified regularity; ignored if specifying parameter UID." ),
                    new SwitchValueArgument( 'n', NameArgument, "Partial name to filter by (case sensitive)." ),
                    new SwitchArgument( 'm', MappedArgument, "Show only controllers that are currently mapped to a parameter." ),
                    new SwitchArgument(
                        'p',
                        PrimaryArgument,
                        "Show only controllers that are designated as a primary state recaller." ),
                    new SwitchArgument(
                        'v',
                        VerboseArgument,
                        "Whether to show verbose information instead of a summary." ) );
            }
        }
        #endregion

        private void ListControllers( UserArgumentValues arguments )
        {
            uint runtimeUid;
            // A paramUid that parses takes precedence, and the regularity and regular switches are
            // then ignored.
            Dictionary<FunctionId, ParameterController> controllers = arguments.GetUInt32ValueForArgument( ParamUidArgument, out runtimeUid )
                        ? GetControllersForParameter( runtimeUid )
                        : GetControllersInScope( arguments );

            // A null result, from an unknown UID, or an empty result returns without printing "No
            // controllers found." An unknown UID has already printed its own message.
            if( controllers == null || controllers.Count == 0 )
                return;

            IEnumerable<KeyValuePair<FunctionId, ParameterController>> filtered = controllers.AsEnumerable();

            string name;
            if( arguments.GetValueForArgument( NameArgument, out name ) )
            {
                // This is a case-sensitive substring match on the FunctionId name. For example,
                // "Gn" matches "AcGn" but not "acgn".
                filtered =
                    filtered.Where( kvp => kvp.Key.Name.Contains( name ) )
                     ;
            }

            if( arguments.ArgumentIsPresent( MappedArgument ) )
                filtered = filtered.Where( kvp => ( ( IMapsToParameter )kvp.Value ).Parameter != null );
            if( arguments.ArgumentIsPresent( PrimaryArgument ) )
                filtered = filtered.Where( kvp => kvp.Value.IsPrimaryParameterStateRecaller );

            bool verbose = arguments.ArgumentIsPresent( VerboseArgument );
            // Groups appear in the order in which each regularity first shows up, and each group
            // is sorted by Regular. For example, keys (B,2), (A,1), (B,1) come out as (B,1),
            // (B,2), (A,1).
            ParameterController[] ordered =
                filtered.GroupBy( kvp => kvp.Key.Regularity )
                 .SelectMany( kvp => kvp.OrderBy( kvp2 => kvp2.Key.Regular ) )
                 .Select( kvp => kvp.Value )
                 .ToArray();

            // This message also covers the case where controllers were found but every one was
            // filtered out.
            if( ordered.Length == 0 )
            {
                Console.WriteLine( @"No controllers found." );
                return;
            }

            ParameterControllersPrinter.Print( ordered, verbose );
        }

        private static Dictionary<FunctionId, ParameterController> GetControllersForParameter( uint runtimeUid )
        {
            Parameter parameter = Parameter.LookupByRuntimeUId( runtimeUid );
            if( parameter == null )
            {
                Console.WriteLine( @"Runtime UID does not resolve to a parameter." );
                return null;
            }

            // The keys are the assigners' FunctionIds. ToDictionary throws if two mapped
            // controllers share the same Id.
            return parameter.MappedObjects.OfType<ParameterController>().ToDictionary( c => c.GenericFunction.GenericAssignerFunction.Id );
        }

        private static Dictionary<FunctionId, ParameterController> GetControllersInScope( UserArgumentValues arguments )
        {
            AssignerRegularity regularity;
            int regular;
            // With no switches given, every controller is in scope.
            Func<FunctionId, bool> filter = _ => true;

            if( arguments.GetEnumValueForArgument( RegularityArgument, out regularity ) )
            {
                filter = id => id.Regularity == regularity;
            }

            if( arguments.GetInt32ValueForArgument( RegularArgument, out regular ) )
            {
                // The earlier filter is copied into a local first. If the new lambda captured
                // filter itself, it would call itself forever.
                Func<FunctionId, bool> regularityFilter = filter;
                filter = id => regularityFilter( id ) && id.Regular == regular;
            }

            // The combined predicate chooses which controllers ParameterController.GetControllers
            // returns.
            return ParameterController.GetControllers( filter );
        }
    }
}
