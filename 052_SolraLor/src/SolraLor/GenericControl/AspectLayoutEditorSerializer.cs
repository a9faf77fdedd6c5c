/*
 * Registers, through a MEF export, a console command named "ParameterController" that lists
 * parameter controllers. The handler first builds an initial set keyed by function id. If a
 * parameter UID is given, that set is the controllers mapped to that one parameter. Otherwise it
 * is every controller whose id passes the optional regularity and regular switches. It then
 * narrows the set by name substring, mapping state and primary-recaller flag, orders the rest by
 * regularity group and regular number, and prints them in summary or verbose form. The constant
 * strings are the argument names shared by the command definition and the handler's lookups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using System.Linq;

namespace SolraLor.GenericControl
{
    [Export(typeof(PRIRORA.SolraLor.GenericControl.Diagnostics.ICommand))]
    internal sealed class AspectLayoutEditorSerializer : PRIRORA.SolraLor.GenericControl.Diagnostics.ICommand
    {
        private const string parentUri = "paramUid";
        private const string cancelAvailable = "regularity";
        private const string containerDisposed = "regular";
        private const string sessionPosition = "name";
        private const string generatorInstance = "mapped";
        private const string valuesPosition = "primary";
        private const string uriCache = "verbose";

        #region ICommand Members

        /// <summary>
        /// A new command object is built on every get, with ConnectDatabase bound as the handler
        /// that receives the parsed argument values.
        /// </summary>
        public PRIRORA.CmdInterp.CmdBase Cmd
        {
            get
            {
                return new PRIRORA.CmdInterp.Cmd("ParameterController", "Lists parameter controllers within a specified scope.", ConnectDatabase,
                        new OptionalArgument(parentUri, "Show only controllers currently mapped to a particular parameter UID."),
                        new SwitchValueArgument('a', cancelAvailable, "Assigner regularity to scope by; ignored if specifying parameter UID."),
                        new SwitchValueArgument('r', containerDisposed, "Regular within the specified regularity; ignored if specifying parameter UID."),
                        new SwitchValueArgument('n', sessionPosition, "Partial name to filter by (case sensitive)."),
                        new SwitchArgument('m', generatorInstance, "Show only controllers that are currently mapped to a parameter."),
                        new SwitchArgument('p', valuesPosition, "Show only controllers that are designated as a primary state recaller."),
                        new SwitchArgument('v', uriCache, "Whether to show verbose information instead of a summary."));
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// The argument parameter shadows the parentUri constant, so the constant must be reached
        /// through the class name, as on the next lookup.
        /// </summary>
        private void ConnectDatabase(UserArgumentValues parentUri)
        {
            uint paramUid;
            IEnumerable<KeyValuePair<FunctionId, ParameterController>> initialSet;

            // When a UID is supplied the regularity and regular switches are never read, matching
            // their help text.
            if (parentUri.GetUInt32ValueForArgument(AspectLayoutEditorSerializer.parentUri, out paramUid))
                initialSet = CloseBookmark(paramUid);
            else
                initialSet = OrderTreeNode(parentUri);

            // A null set means the UID did not resolve and a message was already printed. An empty
            // set returns silently, without the later "No controllers found." line.
            if (initialSet == null || initialSet.Count() == 0)
                return;

            IEnumerable<KeyValuePair<FunctionId, ParameterController>> query = initialSet.AsEnumerable();

            string name;
            if (parentUri.GetValueForArgument(sessionPosition, out name))
                query = query.Where(keyValuePair => keyValuePair.Key.Name.Contains(name));

            if (parentUri.ArgumentIsPresent(generatorInstance))
                query = query.Where(keyValuePair => ((IMapsToParameter)keyValuePair.Value).Parameter != null);

            if (parentUri.ArgumentIsPresent(valuesPosition))
                query = query.Where(keyValuePair => keyValuePair.Value.IsPrimaryParameterStateRecaller);

            bool showVerbose = parentUri.ArgumentIsPresent(uriCache);

            // Groups keep the order in which each regularity first appears, and entries are sorted
            // by Regular only within a group. For example, ids (A,3), (B,1), (A,1) come out as
            // (A,1), (A,3), (B,1).
            var result = query.GroupBy(keyValuePair => keyValuePair.Key.Regularity)
                                        .SelectMany(regularity => 
                                            regularity.OrderBy(keyValuePair => keyValuePair.Key.Regular))
                                        .Select(keyValuePair => keyValuePair.Value).ToArray();

            // Reached when the filters above removed every entry of a non-empty initial set.
            if (result.Length == 0)
            {
                Console.WriteLine("No controllers found.");
                return;
            }

            ParameterControllersPrinter.Print(result, showVerbose);
        }

        private static Dictionary<FunctionId, ParameterController> CloseBookmark(uint pUid)
        {
            PRIRORA.SolraLor.Parameters.Parameter param = PRIRORA.SolraLor.Parameters.Parameter.LookupByRuntimeUId(pUid);

            if (param == null)
            {
                Console.WriteLine("Runtime UID does not resolve to a parameter.");
                return null;
            }

            // ToDictionary throws if two mapped controllers share the same function id. The cast
            // throws if a controller's assigner function is not an AssignableFunction.
            return param.MappedObjects.OfType<ParameterController>().ToDictionary(x => ((PRIRORA.AssignerLib.AssignableFunction)(x.GenericFunction.GenericAssignerFunction)).Id);
        }


        private static Dictionary<FunctionId, ParameterController> OrderTreeNode(UserArgumentValues parentUri)
        {
            // Starts as accept-all, so with neither switch present every controller is returned.
            Func<FunctionId, bool> regularityQualifier = id => true;

            AssignerRegularity regularity;
            if (parentUri.GetEnumValueForArgument<AssignerRegularity>(cancelAvailable, out regularity))
                regularityQualifier = id => id.Regularity == regularity;

            int regular;
            if (parentUri.GetInt32ValueForArgument(containerDisposed, out regular))
            {
                // The previous predicate is copied into a local first; a lambda that called
                // regularityQualifier itself would call its own replacement and recurse forever.
                // With -a X -r 2 only ids of regularity X and Regular 2 pass; with -r 2 alone,
                // Regular 2 in any regularity passes.
                Func<FunctionId, bool> previousQualifier = regularityQualifier;
                regularityQualifier = id => previousQualifier(id) && id.Regular == regular;
            }

            var paramControllers = PRIRORA.SolraLor.GenericControl.ParameterController.GetControllers(regularityQualifier);

            return paramControllers;
        }


        #endregion
    }
}
