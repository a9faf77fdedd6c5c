/*
 * Defines the AddTestData console command, which asks the shared LabellingManager to generate a
 * given number of test labels and associations in one labelling system. The Cmd is built once in
 * the constructor. Execute runs on invocation, checks the system and then the count, and calls
 * AddTestData only when both pass.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;

namespace SolraLor
{
	/// <summary>
	/// Command to add labelling test data to the specified labelling system.
	/// </summary>
	internal sealed class ConditionResolverMethodTree
	{
		private const string LabellingSystemArg = "LabellingSystem";
		private const string LabelCountArg = "LabelCount";

		private CmdBase _addTestDataCmd;
		private readonly LabellingManager _labellingManager = LabellingManager.Instance;

		internal ConditionResolverMethodTree()
		{
			Cmd = new Cmd("AddTestData", "Add labelling test data to specified labelling system.", Execute,
				new MandatoryArgument(LabellingSystemArg, "The labelling system to add label to"),
				new MandatoryArgument(LabelCountArg, "The amount of labels an associations to create"));
		}

		/// <summary>
		/// The command that adds labelling test data.
		/// </summary>
		public CmdBase Cmd
		{
			get => _addTestDataCmd;
			private set => _addTestDataCmd = value;
		}

		/// <summary>
		/// Adds the requested amount of test labels to the specified labelling system.
		/// </summary>
		private void Execute(UserArgumentValues args)
		{
			try
			{
				if (!args.GetEnumValueForArgument(LabellingSystemArg, out LabellingSystemId labellingSysId))
				{
					Console.WriteLine("LabellingSystem value was not sufficient.");
					return;
				}

				// A parsed Unknown value passes the enum check, so it needs its own rejection.
				if (labellingSysId == LabellingSystemId.Unknown)
				{
					Console.WriteLine($"{labellingSysId} is not a valid LabelsDatabaseSystem.");
					return;
				}

				// Zero is refused explicitly, so the count passed on is always between 1 and
				// 65535. A value of 0 prints the same message as an unparsable one.
				if (!args.GetUshortValueForArgument(LabelCountArg, out ushort labelCount) || labelCount < 1)
				{
					Console.WriteLine("LabelCount value was not sufficient.");
					return;
				}

				// What gets created for the count is decided inside LabellingManager; this method
				// only forwards the validated values.
				_labellingManager.AddTestData(labellingSysId, labelCount);

				Console.WriteLine($"Called AddTestData with {labellingSysId.ToString()}, {labelCount.ToString()}.");
			}
			catch (Exception e)
			{
				// Exceptions from AddTestData are caught and printed, which leaves the interpreter
				// running.
				Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
			}
		}
	}
}
