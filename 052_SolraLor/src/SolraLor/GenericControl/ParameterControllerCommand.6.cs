/*
 * Implements a console command, exported through MEF as an ICommand, that lists parameter
 * controllers. Execute first gets a dictionary of controllers keyed by function id, either from
 * the parameter with the given runtime UID or from a predicate built from the regularity and
 * regular switches. It then narrows that set with the name, mapped and primary filters. Finally it
 * orders the result and hands it to ParameterControllersPrinter, as either a summary or verbose
 * output.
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
namespace SolraLor.GenericControl
{
	[Export(typeof(ICommand))]
	sealed class ParameterControllerCommand : ICommand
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
				return new Cmd("ParameterController", "Lists parameter controllers within a specified scope.", Execute, new OptionalArgument(ParamUidArgument,
						"Show only controllers currently mapped to a particular parameter UID."),
					new SwitchValueArgument('a', RegularityArgument,
						"Assigner regularity to scope by; ignored if specifying parameter UID."),
					new SwitchValueArgument('r', RegularArgument,
						"Regular within the specified regularity; ignored if specifying parameter UID."),
					new SwitchValueArgument('n', NameArgument, "Partial name to filter by (case sensitive)."),
					new SwitchArgument('m', MappedArgument, "Show only controllers that are currently mapped to a parameter."),
					new SwitchArgument('p', PrimaryArgument,
						"Show only controllers that are designated as a primary state recaller."),
					new SwitchArgument('v', VerboseArgument,
						"Whether to show verbose information instead of a summary."));
			}
		}

		private void Execute(UserArgumentValues arguments)
		{
			uint uid;
			// When a parameter UID parses, the regularity and regular switches are never read, so
			// the UID lookup takes precedence over the scope filters.
			var output = arguments.GetUInt32ValueForArgument(ParamUidArgument, out uid)
				? GetControllersForParameter(uid)
				: GetControllersInScope(arguments);
			// A null result means the UID did not resolve and a message was already printed, so
			// this returns quietly without also reporting "No controllers found."
			if (output == null || output.Count == 0)
				return;
			var querySource = output.AsEnumerable();
			string value;
			if (arguments.GetValueForArgument(NameArgument, out value))
				querySource = querySource.Where(kvp => kvp.Key.Name.Contains(value));
			if (arguments.ArgumentIsPresent(MappedArgument))
				querySource = querySource.Where(kvp => ((IMapsToParameter) kvp.Value).Parameter != null);
			if (arguments.ArgumentIsPresent(PrimaryArgument))
				querySource = querySource.Where(kvp => kvp.Value.IsPrimaryParameterStateRecaller);
			var showVerbose = arguments.ArgumentIsPresent(VerboseArgument);
			// GroupBy keeps regularities in the order they first appear, and each group is sorted
			// by Regular; for example, keys (B,2), (A,1), (B,1) come out as (B,1), (B,2), (A,1).
			var array = querySource.GroupBy(kvp => kvp.Key.Regularity).SelectMany(group =>
				group.OrderBy(kvp => kvp.Key.Regular)).Select(kvp => kvp.Value).ToArray();
			if (array.Length == 0)
			{
				Console.WriteLine("No controllers found.");
			}
			else
			{
				ParameterControllersPrinter.Print(array, showVerbose);
			}
		}

		private static Dictionary<FunctionId, ParameterController> GetControllersForParameter(uint runtimeUid)
		{
			var uint64 = (ulong) runtimeUid;
			var parameter = Parameter.LookupByRuntimeUId(uint64);
			if (parameter == null)
			{
				Console.WriteLine("Runtime UID does not resolve to a parameter.");
				return null;
			}

			// ToDictionary throws if two mapped controllers share the same function id.
			return parameter.MappedObjects.OfType<ParameterController>().ToDictionary(controller => ((AssignableFunction) controller.GenericFunction.
				GenericAssignerFunction).Id);
		}

		private static Dictionary<FunctionId, ParameterController> GetControllersInScope(UserArgumentValues arguments)
		{
			// With no switches given, this predicate accepts every id, so every controller is
			// returned.
			Func<FunctionId, bool> func = id => true;
			AssignerRegularity value;
			if (arguments.GetEnumValueForArgument(RegularityArgument, out value))
				func = id => id.Regularity == value;
			var value2 = 0;
			if (arguments.GetInt32ValueForArgument(RegularArgument, out value2))
			{
				// The earlier predicate is captured first; referring to func inside the new lambda
				// would make it call itself instead of chaining the regularity check.
				var previous = func;
				func = (id => previous(id) && id.Regular == value2);
			}
			return ParameterController.GetControllers(func);
		}
	}
}
