/*
 * Implements the ParameterController diagnostic command. It lists controllers either mapped to one
 * parameter runtime UID or within a regularity and regular scope. Execute picks the source
 * dictionary, narrows it with the name, mapped and primary filters, orders what remains and prints
 * it through ParameterControllersPrinter. CommandBase is an ICommand whose Cmd always throws
 * NotSupportedException.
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
	internal sealed class ParameterControllersCommand : ICommand
	{
		private const string paramUidArgument = "paramUid";
		private const string regularityArgument = "regularity";
		private const string regularArgument = "regular";
		private const string nameArgument = "name";
		private const string mappedArgument = "mapped";
		private const string primaryArgument = "primary";
		private const string verboseArgument = "verbose";

		public CmdBase Cmd
		{
			get
			{
				// A new Cmd is built on every access.
				return new Cmd("ParameterController", "Lists parameter controllers within a specified scope.", Execute,
						new OptionalArgument(paramUidArgument, "Show only controllers currently mapped to a particular parameter UID."),
						new SwitchValueArgument('a', regularityArgument, "Assigner regularity to scope by; ignored if specifying parameter UID."),
						new SwitchValueArgument('r', regularArgument, "Regular within the specified regularity; ignored if specifying parameter UID."),
						new SwitchValueArgument('n', nameArgument, "Partial name to filter by (case sensitive)."),
						new SwitchArgument('m', mappedArgument, "Show only controllers that are currently mapped to a parameter."),
						new SwitchArgument('p', primaryArgument, "Show only controllers that are designated as a primary state recaller."),
						new SwitchArgument('v', verboseArgument, "Whether to show verbose information instead of a summary."))
				;
			}
		}

		private void Execute(UserArgumentValues args)
		{
			Dictionary<FunctionId, ParameterController> controllers;

			// A UID argument takes precedence; regularity and regular are then ignored.
			if (args.GetUInt32ValueForArgument(paramUidArgument, out uint uid))
				controllers = GetControllersForParameter(uid);
			else
				controllers = GetControllersInScope(args);

			// An unresolved UID already printed its message and an empty scope prints nothing;
			// both return here without "No controllers found."
			if (controllers == null || controllers.Count == 0)
				return;

			IEnumerable<KeyValuePair<FunctionId, ParameterController>> query = controllers.AsEnumerable();

			string name;

			if (args.GetValueForArgument(nameArgument, out name))
				query = query.Where(t => t.Key.Name.Contains(name));

			if (args.ArgumentIsPresent(mappedArgument))
				query = query.Where(t => ((IMapsToParameter)t.Value).Parameter != null);

			if (args.ArgumentIsPresent(primaryArgument))
				query = query.Where(t => t.Value.IsPrimaryParameterStateRecaller);

			bool verbose = args.ArgumentIsPresent(verboseArgument);

			// Groups by regularity in first-seen order, then sorts each group by regular. For
			// example, keys (A,2),(B,1),(A,1) come out as A1, A2, B1.
			ParameterController[] results = query.GroupBy(t => t.Key.Regularity).SelectMany(t => t.OrderBy(u => u.Key.Regular)).Select(t => t.Value).ToArray();

			// Reached when the name, mapped or primary filters removed every controller.
			if (results.Length == 0)
			{
				Console.WriteLine("No controllers found.");

				return;
			}
			
			ParameterControllersPrinter.Print(results, verbose);
		}


		private static Dictionary<FunctionId, ParameterController> GetControllersForParameter(uint uid)
		{
			Parameter param = Parameter.LookupByRuntimeUId(uid);

			if (param == null)
			{
				Console.WriteLine("Runtime UID does not resolve to a parameter.");

				return null;
			}

			// Keys each controller by its assigner's Id; ToDictionary throws if two controllers
			// share an Id.
			return param.MappedObjects.OfType<ParameterController>().ToDictionary(t => ((AssignableFunction)t.GenericFunction.GenericAssignerFunction).Id);
		}

		private static Dictionary<FunctionId, ParameterController> GetControllersInScope(UserArgumentValues args)
		{
			// Starts by accepting every function id; each argument present then narrows the
			// predicate.
			Func<FunctionId, bool> func = t => true;

			AssignerRegularity regularity;

			if (args.GetEnumValueForArgument(regularityArgument, out regularity))
				func = t => t.Regularity == regularity;

			int regular;

			if (args.GetInt32ValueForArgument(regularArgument, out regular))
			{
				// Capturing the previous predicate chains the regular test after the regularity
				// test instead of replacing it. For example, -a X -r 3 keeps only regularity X and
				// regular 3.
				Func<FunctionId, bool> nextFunction = func;

				func = t => nextFunction(t) && t.Regular == regular;
			}

			return ParameterController.GetControllers(func);
		}
	}

	internal abstract class CommandBase : ICommand
	{
		protected CommandBase()
		{

		}

		/// <summary>
		/// Explicit implementation, so derived commands expose no usable Cmd unless they
		/// re-implement ICommand.
		/// </summary>
		CmdBase ICommand.Cmd
		{
			get { throw new NotSupportedException(); }
		}
	}
}
