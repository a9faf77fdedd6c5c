/*
 * Builds a "FILE" command that either saves the snapshotter's current snapshot to an XML file or
 * loads a snapshot from a file and hands it to the snapshotter. The command calls Execute, which
 * reads both mandatory arguments and dispatches to Save or Load. Results go to the console. Any
 * exception raised along the way is caught and only its message is printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
	/// <summary>
	/// Assistant to allow config store and load.
	/// </summary>
	internal sealed class AspectProvider
	{
		/// <summary>
		/// Matched literally and case-sensitively by the switch in Execute, so "L" falls through to
		/// the default branch. Both values are also inserted into the action argument's
		/// description.
		/// </summary>
		private const string LoadAction = "l";
		private const string SaveAction = "s";

		private readonly Snapshotter snapshotter;

		/// <summary>
		/// Construct a configuration assistant.
		/// </summary>
		/// <param name="snapshotter">The snapshotter to use for config.</param>
		internal AspectProvider(Snapshotter snapshotter)
		{
			this.snapshotter = snapshotter;
		}

		/// <summary>
		/// The command which allows config.
		/// </summary>
		public CmdBase QuoteSolution
		{
			get
			{
				// A new Cmd instance is built on every read of this property.
				return new Cmd(/*name=*/"FILE",
				               /*description=*/"Read or write configuration from/to file.",
				               /*argsDelegate=*/Execute,
				               new MandatoryArgument(/*argument=*/"action",
				                                     /*description=*/"Either {0} for load or {1} for save",
				                                     /*descriptionValues=*/new object[] {LoadAction, SaveAction} ),
				               new MandatoryArgument(/*argument=*/"filepath",
				                                     /*description=*/"Path of xml file to read from or write to."));
			}
		}

		/// <summary>
		/// Execute the config assistant.
		/// </summary>
		private void Execute(UserArgumentValues arguments)
		{
			try
			{
				string filepath;
				arguments.GetValueForArgument("filepath", out filepath);
				string action;
				arguments.GetValueForArgument("action", out action);

				switch (action)
				{
					case LoadAction:
						Load(filepath);
						break;
					case SaveAction:
						Save(filepath);
						break;
					default:
						Console.WriteLine("Read the manual");
						break;
				}
			}
			catch (Exception ex)
			{
				// The exception is not rethrown, so callers of the command never see load or save
				// failures.
				Console.WriteLine(string.Format("Encountered an error: {0}", ex.Message));
			}
		}

		private void Save(string filePath)
		{
			ulong snapshotId;
			// The snapshot id is used only in the success message.
			Snapshot snaphot = snapshotter.GetCurrentSnapshot(out snapshotId);
			if (ConfigManager.AddWindow(snaphot, filePath, false))
				Console.WriteLine(string.Format("Saved snapshot {0} to {1}", snapshotId, filePath));
			else
				Console.WriteLine("Failed to save snapshot to '" + filePath + "'");
		}

		private void Load(string filePath)
		{
			Snapshot newSnaphot = ConfigManager.QuoteSolution(filePath);
			// Short-circuits, so the snapshotter is never called when the file yields no snapshot;
			// both outcomes share one failure message.
			if (newSnaphot != null && snapshotter.PreConfigureFromAndLoadSnapshot(newSnaphot))
				Console.WriteLine("Loaded snapshot from '" + filePath + "'");
			else
				Console.WriteLine("Failed to load snapshot from '" + filePath + "'");
		}
	}
}
