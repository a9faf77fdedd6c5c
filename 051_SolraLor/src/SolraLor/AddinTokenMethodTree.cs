/*
 * Defines a console command that removes one label, by numeric id, from a chosen labelling system
 * through the shared LabellingManager instance. The constructor builds the command once and
 * exposes it through Cmd. When the interpreter runs the command, Execute validates the two
 * mandatory arguments in order and stops at the first one that fails, printing why.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.CmdInterp;

namespace SolraLor
{
	/// <summary>
	/// Command to remove a label from a labelling system.
	/// </summary>
	internal sealed class AddinTokenMethodTree
	{
		private const string LabellingSystemArg = "LabellingSystem";
		private const string LabelIdArg = "LabelId";

		private CmdBase _removeLabelCmd;
		private readonly LabellingManager _labellingManager = LabellingManager.Instance;

		internal AddinTokenMethodTree()
		{
			// Execute is handed to the Cmd as its callback, so arguments are parsed only when the
			// command runs.
			Cmd = new Cmd("RemoveLabel", "Remove label from specified labelling system.", Execute,
				new MandatoryArgument(LabellingSystemArg, "The labelling system to remove label from"),
				new MandatoryArgument(LabelIdArg, "The label id"));
		}

		/// <summary>
		/// The command that removes a label.
		/// </summary>
		public CmdBase Cmd
		{
			get => _removeLabelCmd;
			private set => _removeLabelCmd = value;
		}

		/// <summary>
		/// Removes the label with the given id.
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

				// Parsing can succeed with the Unknown member, so that value is rejected
				// separately.
				if (labellingSysId == LabellingSystemId.Unknown)
				{
					Console.WriteLine($"{labellingSysId} is not a valid LabelsDatabaseSystem.");
					return;
				}

				// The id must fit in a ushort, 0 to 65535; for example, 70000 fails conversion and
				// ends the command.
				if (!args.GetUshortValueForArgument(LabelIdArg, out ushort labelId))
				{
					Console.WriteLine("LabelId value was not able to convert to ushort.");
					return;
				}

				// There is no return after the failure message, so the confirmation line below is
				// printed whether or not a label was removed.
				if (!_labellingManager.TryDeregisterLabel(labellingSysId, labelId))
				{
					Console.WriteLine($"Unable to remove label {labelId}, probably does not exist.");
				}

				Console.WriteLine($"Called RemoveLabelCommand with {labellingSysId.ToString()}, {labelId.ToString()}");
			}
			catch (Exception e)
			{
				// Any exception from parsing or deregistration is reported by its message only and
				// does not propagate to the interpreter.
				Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
			}
		}
	}
}
