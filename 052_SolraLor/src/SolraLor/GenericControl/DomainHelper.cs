/*
 * Exports a diagnostic command that lists parameter controllers. The handler first builds a source
 * set, either the controllers mapped to one parameter UID or those matching the regularity and
 * regular switches. It then narrows that set by name, mapping and primary flags, sorts it by
 * regularity group and regular number, and prints the result.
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
	[Export(typeof(ICommand))]
	sealed class DomainHelper : ICommand
	{
		/// <summary>
		/// Each read builds a new Cmd whose handler is UnregisterPane.
		/// </summary>
		public CmdBase Cmd
		{
			get
			{
				return new Cmd("ParameterController", "Lists parameter controllers within a specified scope.", new CmdArgsDelegate(UnregisterPane), new Argument[]
				{
					new OptionalArgument("paramUid", "Show only controllers currently mapped to a particular parameter UID.", new object[]
					{
					}),
					new SwitchValueArgument('a', "regularity", "Assigner regularity to scope by; ignored if specifying parameter UID.", new object[]
					{
					}),
					new SwitchValueArgument('r', "regular", "Regular within the specified regularity; ignored if specifying parameter UID.", new object[]
					{
					}),
					new SwitchValueArgument('n', "name", "Partial name to filter by (case sensitive).", new object[]
					{
					}),
					new SwitchArgument('m', "mapped", "Show only controllers that are currently mapped to a parameter.", new object[]
					{
					}),
					new SwitchArgument('p', "primary", "Show only controllers that are designated as a primary state recaller.", new object[]
					{
					}),
					new SwitchArgument('v', "verbose", "Whether to show verbose information instead of a summary.", new object[]
					{
					})
				});
			}
		}

		void UnregisterPane(UserArgumentValues currentKeywords)
		{
			uint unsignedInt;
			// A paramUid takes precedence, so the regularity and regular switches are ignored, as
			// their help text states. A null source means CloneProject already printed why. An
			// empty source returns without printing anything.
			Dictionary<FunctionId, ParameterController> dictionary = currentKeywords.GetUInt32ValueForArgument("paramUid", out unsignedInt) ? CloneProject(unsignedInt) : BatchBuildAspect(currentKeywords);
			if (dictionary == null || dictionary.Count == 0)
			{
				return;
			}
			IEnumerable<KeyValuePair<FunctionId, ParameterController>> enumerable = dictionary.AsEnumerable<KeyValuePair<FunctionId, ParameterController>>();
			string namePart;
			if (currentKeywords.GetValueForArgument("name", out namePart))
			{
				// The filters compose lazily and run only when ToArray enumerates them.
				// String.Contains matches ordinally, so "Gain" does not match "gain".
				enumerable = from activeUserData in enumerable
				where activeUserData.Key.Name.Contains(namePart)
				select activeUserData;
			}
			if (currentKeywords.ArgumentIsPresent("mapped"))
			{
				// The cast requires every ParameterController to implement IMapsToParameter.
				enumerable = (from activeUserData in enumerable
				where ((IMapsToParameter)activeUserData.Value).Parameter != null
				select activeUserData);
			}
			if (currentKeywords.ArgumentIsPresent("primary"))
			{
				enumerable = (from activeUserData in enumerable
				where activeUserData.Value.IsPrimaryParameterStateRecaller
				select activeUserData);
			}
			bool showOnlyVerbose = currentKeywords.ArgumentIsPresent("verbose");
			// Groups keep the order in which each regularity is first met, and entries are sorted
			// by Regular inside each group. For example, (A,3), (B,1), (A,1) gives A1, A3, B1.
			ParameterController[] parameterControls = (from activeUserData in enumerable
			group activeUserData by activeUserData.Key.Regularity).SelectMany((IGrouping<AssignerRegularity, KeyValuePair<FunctionId, ParameterController>> regularityGroup) => from entry in regularityGroup
			orderby entry.Key.Regular
			select entry).Select((KeyValuePair<FunctionId, ParameterController> entry) => entry.Value).ToArray<ParameterController>();
			// This message appears only when the filters removed every entry from a non-empty
			// source.
			if (parameterControls.Length == 0)
			{
				Console.WriteLine("No controllers found.");
				return;
			}
			ParameterControllersPrinter.Print(parameterControls, showOnlyVerbose);
		}

		/// <summary>
		/// The uint UID is widened to ulong for the lookup. ToDictionary keys on the assigner
		/// function Id and throws if two mapped controllers share one.
		/// </summary>
		static Dictionary<FunctionId, ParameterController> CloneProject(uint currentKeywords)
		{
			Parameter parameter = Parameter.LookupByRuntimeUId((ulong)currentKeywords);
			if (parameter == null)
			{
				Console.WriteLine("Runtime UID does not resolve to a parameter.");
				return null;
			}
			return (from activeUserData in parameter.MappedObjects.OfType<ParameterController>()
			select activeUserData).ToDictionary((ParameterController controller) => controller.GenericFunction.GenericAssignerFunction.Id);
		}

		/// <summary>
		/// Builds a predicate that accepts everything and then narrows it with each switch that is
		/// present.
		/// </summary>
		static Dictionary<FunctionId, ParameterController> BatchBuildAspect(UserArgumentValues currentKeywords)
		{
			AssignerRegularity regularity;
			int regular;
			Func<FunctionId, bool> func = (FunctionId functionId) => true;
			if (currentKeywords.GetEnumValueForArgument<AssignerRegularity>("regularity", out regularity))
			{
				func = (FunctionId functionId) => functionId.Regularity == regularity;
			}
			if (currentKeywords.GetInt32ValueForArgument("regular", out regular))
			{
				// The previous predicate is captured in its own local. A lambda that referred to
				// func directly would call itself once func was reassigned. With -a X -r 2 the
				// predicate is Regularity == X && Regular == 2. With only -r 2 it matches regular
				// 2 in any regularity.
				Func<FunctionId, bool> regularityFilter = func;
				func = (FunctionId functionId) => regularityFilter(functionId) && functionId.Regular == regular;
			}
			return ParameterController.GetControllers(func);
		}
	}
}
