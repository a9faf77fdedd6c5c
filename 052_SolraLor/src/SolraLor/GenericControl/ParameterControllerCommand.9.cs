/*
 * Registers a console command, exported through MEF as an ICommand, that lists parameter
 * controllers. Controllers come either from the parameter that a runtime UID resolves to, or from
 * every controller whose function id matches an optional regularity and regular. The resulting
 * dictionary, keyed by function id, is narrowed by name, mapping and primary-recaller switches. It
 * is then ordered and handed to ParameterControllersPrinter.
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
using PRIRORA.Utils;

namespace SolraLor.GenericControl
{
	[Export (typeof(ICommand))]
	internal sealed class ParameterControllerCommand : ICommand
	{
		private const string uid = "paramUid";
		private const string regularity = "regularity";
		private const string regular = "regular";
		private const string name = "name";
		private const string mapped = "mapped";
		private const string primary = "primary";
		private const string verbose = "verbose";

		public ParameterControllerCommand()
		{
			;
		}

		#region Commands

		public CmdBase Cmd 
		{
			get {
				return new Cmd (nameof(ParameterController), 
				                "Lists parameter controllers within a specified scope.", 
				                ListControllers, 
				                new OptionalArgument (uid, "Show only controllers currently mapped to a particular parameter UID."),
				                new SwitchValueArgument ('a', regularity, "Assigner regularity to scope by; ignored if specifying parameter UID."),
				                new SwitchValueArgument ('r', regular, "Regular within the specified regularity; ignored if specifying parameter UID."),
				                new SwitchValueArgument ('n', name, "Partial name to filter by (case sensitive)."),
				                new SwitchArgument ('m', mapped, "Show only controllers that are currently mapped to a parameter."),
				                new SwitchArgument ('p', primary, "Show only controllers that are designated as a primary state recaller."),
				                new SwitchArgument ('v', verbose, "Whether to show verbose information instead of a summary."));
			}
		}

		private void ListControllers (UserArgumentValues args)
		{
			uint uid;
			// A UID argument takes precedence, so the regularity and regular switches are not
			// consulted when it is given.
			var found = args.GetUInt32ValueForArgument (ParameterControllerCommand.uid, out uid) ?
				GetControllersForParameter (uid) : GetControllersInScope (args);

			// Null means the UID lookup failed and already printed its own message. An empty scope
			// prints nothing, unlike the message shown when the filters remove everything.
			if (found is null || found.Count == 0) 
				return;

			var entries = found.AsEnumerable();

			string name = null;
			if (args.GetValueForArgument (ParameterControllerCommand.name, ref name))
				entries = entries.Where (X => X.Key.Name.Contains(name));

			if (args.ArgumentIsPresent (mapped))
				entries = entries.Where (X => !(((IMapsToParameter)X.Value).Parameter is null));

			if (args.ArgumentIsPresent (ParameterControllerCommand.primary))
				entries = entries.Where (X => X.Value.IsPrimaryParameterStateRecaller);

			var showVerbose = args.ArgumentIsPresent (verbose);

			// GroupBy keeps regularities in the order they first appear in the dictionary rather
			// than sorting them. Only the regulars inside each group are sorted ascending.
			var controllers = 
				entries.GroupBy (X => X.Key.Regularity)
				.SelectMany (X => X.OrderBy (Y => Y.Key.Regular))
				.Select (X => X.Value).ToArray();

			if (controllers.Length == 0)
				Console.WriteLine ("No controllers found.");
			else ParameterControllersPrinter.Print (controllers, showVerbose);

		}

		#endregion

		#region Utilities

		static Dictionary<FunctionId, ParameterController> GetControllersForParameter (uint UID)
		{
			var parameter = Parameter.LookupByRuntimeUId (UID);

			if (!(parameter is null))
				return parameter.MappedObjects.OfType<ParameterController>()
					.ToDictionary(X => ((AssignableFunction)X.GenericFunction.GenericAssignerFunction).Id);

			Console.WriteLine ("Runtime UID does not resolve to a parameter.");
			return null;
		}
		static Dictionary<FunctionId, ParameterController> GetControllersInScope (UserArgumentValues args)
		{
			AssignerRegularity regularity = default(AssignerRegularity);
			// Starts as accept-all, so with neither switch every controller is returned.
			Func<FunctionId, bool> predicate = X => true;

			if (args.GetEnumValueForArgument<AssignerRegularity> (ParameterControllerCommand.regularity, ref regularity))
				predicate = X => X.Regularity == regularity;

			int regular = 0;
			if (args.GetInt32ValueForArgument (ParameterControllerCommand.regular, ref regular)) {
				// Capturing a copy is required: the lambda captures the variable, so calling
				// predicate directly would call the new lambda itself and recurse without end. For
				// example, regularity plus regular 3 tests the regularity first, then Regular ==
				// 3.
				var copy = predicate;
				predicate = X => copy (X) && X.Regular == regular;
			}

			return ParameterController.GetControllers (predicate);
		}

		#endregion
	}
}
