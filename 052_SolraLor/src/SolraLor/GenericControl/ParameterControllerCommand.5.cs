/*
 * Exposes a console command, exported to MEF as an ICommand, that lists parameter controllers. The
 * handler first picks its source: the controllers mapped to one parameter runtime UID, or those
 * whose function id matches a regularity and regular predicate. It then narrows that set by name,
 * mapping and primary-recaller switches, orders the result, and passes it to
 * ParameterControllersPrinter. Cmd builds a new command description on each read, with
 * ListControllers bound as its handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor.GenericControl
{
  [Export(typeof(ICommand))]
  internal sealed class ParameterControllerCommand : ICommand
	{
		const string paramUidArgument		= "paramUid";
		const string regularityArgument		= "regularity";
		const string regularArgument		= "regular";
		const string nameArgument		= "name";
		const string mappedArgument		= "mapped";
		const string primaryArgument		= "primary";
		const string verboseArgument		= "verbose";

		public ParameterControllerCommand()
		{
		}

		public CmdBase Cmd
		{
			get
			{
        var arguments = new Argument[]
        {
          new OptionalArgument(paramUidArgument,
            "Show only controllers currently mapped to a particular parameter UID."),

          new SwitchValueArgument('a', regularityArgument,
            "Assigner regularity to scope by; ignored if specifying parameter UID."),

          new SwitchValueArgument('r', regularArgument,
            "Regular within the specified regularity; ignored if specifying parameter UID."),

          new SwitchValueArgument('n', nameArgument,
            "Partial name to filter by (case sensitive)."),

          new SwitchArgument('m', mappedArgument,
            "Show only controllers that are currently mapped to a parameter."),

          new SwitchArgument('p', primaryArgument,
            "Show only controllers that are designated as a primary state recaller."),

          new SwitchArgument('v', verboseArgument,
            "Whether to show verbose information instead of a summary.")
        };

        // The argument array is passed in declaration order, so the unnamed paramUid is the only
        // positional argument and the rest are single-letter switches.
        return new Cmd("ParameterController", "Lists parameter controllers within a specified scope.", ListControllers, arguments);
			}
		}

		void ListControllers(UserArgumentValues args)
		{
      uint paramUid;
			// When a UID is supplied, the regularity and regular switches are never read, since
			// only GetControllersForScope looks at them.
			bool paramUidGiven = args.GetUInt32ValueForArgument(paramUidArgument, out paramUid);
			Dictionary<FunctionId, ParameterController> controllersByFunctionId;
			if (paramUidGiven)
				controllersByFunctionId = GetControllersForParameter(paramUid);
			else
				controllersByFunctionId = GetControllersForScope(args);
			// Null means the UID did not resolve and a message was already printed. An empty
			// source dictionary returns silently, without the "No controllers found." line.
			if (controllersByFunctionId == null || controllersByFunctionId.Count == 0)
				return;

			// Apply post-branch filters.
			IEnumerable<KeyValuePair<FunctionId, ParameterController>> filteredCollection = controllersByFunctionId.AsEnumerable();

			string nameFilter;
			if (args.GetValueForArgument(nameArgument, out nameFilter))
				filteredCollection = filteredCollection.Where(pair => pair.Key.Name.Contains(nameFilter));
			if (args.ArgumentIsPresent(mappedArgument))
				filteredCollection = filteredCollection.Where(pair => ((IMapsToParameter)pair.Value).Parameter != null);
			if (args.ArgumentIsPresent(primaryArgument))
				filteredCollection = filteredCollection.Where(pair => pair.Value.IsPrimaryParameterStateRecaller);

			bool verbose = args.ArgumentIsPresent(verboseArgument);

      // GroupBy keeps regularity groups in order of first appearance and does not sort them; only
      // Regular is sorted, within each group. For example, keys (A,3), (B,1), (A,1) come out as
      // (A,1), (A,3), (B,1).
      var controllerCollection = filteredCollection
      	.GroupBy(pair => pair.Key.Regularity)
      	.SelectMany(group => group
      		.OrderBy(pair => pair.Key.Regular))
      	.Select(pair => pair.Value)
      	.ToArray();

			if (controllerCollection.Length == 0)
				Console.WriteLine("No controllers found.");
			else
				ParameterControllersPrinter.Print(controllerCollection, verbose);
		}

		static Dictionary<FunctionId, ParameterController> GetControllersForParameter(uint paramUid)
		{
			// Specific parameter UID has been given.

			var parameter = Parameter.LookupByRuntimeUId(paramUid);
			if (parameter == null)
			{
				Console.WriteLine("Runtime UID does not resolve to a parameter.");
				return null;
			}

			// Keys are the assigner function ids. ToDictionary throws if two mapped controllers
			// share an id.
			return parameter.MappedObjects.OfType<ParameterController>().ToDictionary(keySelector: controller => ((AssignableFunction)controller.GenericFunction.GenericAssignerFunction).Id);
		}

		static Dictionary<FunctionId, ParameterController> GetControllersForScope(UserArgumentValues args)
		{
			// Specific regularity (and possibly regular) given.

			Func<FunctionId, bool> functionPredicate = functionId => true; // We default to unscoped regularity... thereby effectively enumerating all controllers regardless of regularity.
			AssignerRegularity regularity;
			if (args.GetEnumValueForArgument(regularityArgument, out regularity))
				functionPredicate = functionId => functionId.Regularity == regularity;

			int regular;
			if (args.GetInt32ValueForArgument(regularArgument, out regular))
			{
				// The earlier predicate is copied into a local first. Otherwise the new lambda
				// would capture functionPredicate itself and call itself forever.
				var regularityPredicate = functionPredicate;
				functionPredicate = functionId => regularityPredicate(functionId) && functionId.Regular == regular;
			}

			// With neither switch given, the predicate accepts every id, so all controllers come
			// back.
			return ParameterController.GetControllers(functionPredicate);
		}
	}
}
