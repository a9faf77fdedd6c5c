/*
 * A console command, exported through MEF as an ICommand, that lists parameter controllers.
 * Execute first builds a dictionary keyed by FunctionId, taken either from the controllers mapped
 * to one parameter found by runtime UID, or from all controllers matching an optional regularity
 * and regular. It then narrows that set by name substring, mapped state and primary-recaller flag,
 * orders it, and hands it to ParameterControllersPrinter.
 */
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace SolraLor.GenericControl
{
	[Export(typeof(ICommand))]
	internal sealed class ParameterControllerCommand
		: ICommand
	{
		private const string ParamUidArgument = "paramUid";
		private const string RegularityArgument = "regularity";
		private const string RegularArgument = "regular";
		private const string NameArgument = "name";
		private const string MappedArgument = "mapped";
		private const string PrimaryArgument = "primary";
		private const string VerboseArgument = "verbose";

		public CmdBase Cmd
		{
			get
			{
				return new Cmd("ParameterController",
				               "Lists parameter controllers within a specified scope.",
				               Execute,
				               new OptionalArgument(ParamUidArgument,
				                                    "Show only controllers currently mapped to a particular parameter UID."),
				               new SwitchValueArgument('a', RegularityArgument, "Assigner regularity to scope by; ignored if specifying parameter UID."),
				               new SwitchValueArgument('r', RegularArgument, "Regular within the specified regularity; ignored if specifying parameter UID."),
				               new SwitchValueArgument('n', NameArgument, "Partial name to filter by (case sensitive)."),
				               new SwitchArgument('m', MappedArgument, "Show only controllers that are currently mapped to a parameter."),
				               new SwitchArgument('p', PrimaryArgument, "Show only controllers that are designated as a primary state recaller."),
				               new SwitchArgument('v', VerboseArgument, "Whether to show verbose information instead of a summary."));
			}
		}

		private void Execute(UserArgumentValues args)
		{
			uint paramUid;
			// When a parameter UID is given, the regularity and regular switches are never read,
			// which matches their help text.
			Dictionary<FunctionId, ParameterController> relevantControllers = args.GetUInt32ValueForArgument(ParamUidArgument, out paramUid) ? GetControllersForParameter(paramUid) : GetControllersInScope(args);
			// A null result means the UID lookup failed and has already printed a message. An
			// empty source returns silently, without the "No controllers found." line that
			// filtering down to nothing produces.
			if (relevantControllers == null || relevantControllers.Count == 0)
			{
				return;
			}
			var filtered = relevantControllers.AsEnumerable();
			string name;
			if (args.GetValueForArgument(NameArgument, out name))
			{
				filtered = filtered.Where(entry => entry.Key.Name.Contains(name));
			}
			if (args.ArgumentIsPresent(MappedArgument))
			{
				// Reads Parameter through IMapsToParameter. An unmapped controller has a null
				// Parameter.
				filtered = filtered.Where(entry => ((IMapsToParameter)entry.Value).Parameter != null);
			}
			if (args.ArgumentIsPresent(PrimaryArgument))
			{
				filtered = filtered.Where(entry => entry.Value.IsPrimaryParameterStateRecaller);
			}
			bool verbose = args.ArgumentIsPresent(VerboseArgument);
			// Groups keep the order in which each regularity first appears in the source, and only
			// the controllers within a group are sorted by Regular. For example, keys
			// (B,2),(A,5),(B,1) come out as (B,1),(B,2),(A,5).
			var controllers = filtered
				.GroupBy(entry => entry.Key.Regularity)
					.SelectMany(group => group.OrderBy(entry => entry.Key.Regular))
					.Select(entry => entry.Value)
					.ToArray();
			if (controllers.Length == 0)
			{
				Console.WriteLine("No controllers found.");
				return;
			}
			ParameterControllersPrinter.Print(controllers, verbose);
		}

		private static Dictionary<FunctionId, ParameterController> GetControllersForParameter(uint paramUid)
		{
			Parameter parameter = Parameter.LookupByRuntimeUId(paramUid);
			if (parameter is null)
			{
				Console.WriteLine("Runtime UID does not resolve to a parameter.");
				return null;
			}
			// Keys each controller by the Id of its generic assigner function, cast to
			// AssignableFunction. If two controllers share an Id, ToDictionary throws.
			return parameter.MappedObjects.OfType<ParameterController>().ToDictionary(controller => ((AssignableFunction)controller.GenericFunction.GenericAssignerFunction).Id);
		}

		private static Dictionary<FunctionId, ParameterController> GetControllersInScope(UserArgumentValues args)
		{
			// Starts by accepting every FunctionId, so omitting both switches lists all
			// controllers.
			Func<FunctionId, bool> filterPredicate = functionId => true;
			if (args.GetEnumValueForArgument(RegularityArgument, out AssignerRegularity regularity))
			{
				filterPredicate = functionId => functionId.Regularity == regularity;
			}
			if (args.GetInt32ValueForArgument(RegularArgument, out Int32 regular))
			{
				// The current predicate is copied into its own local so the new lambda calls the
				// earlier filter. Capturing filterPredicate itself would make the lambda call
				// itself without end.
				Func<FunctionId, bool> innerFilterPredicate = filterPredicate;
				filterPredicate = functionId => innerFilterPredicate(functionId) && functionId.Regular == regular;
			}
			return ParameterController.GetControllers(filterPredicate);
		}
	}
}
