/*
 * Provides the FILE command, which loads a snapshot from an XML file or saves the current one to
 * it, chosen by the action argument "l" or "s". Any other action prints a hint instead. An
 * exception thrown while reading the arguments or handling either action is caught, and its
 * message is printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
	sealed internal class SnapshotFileCommand
	{
		const string Load = "l";
		const string Save = "s";
		readonly Snapshotter snapshotter;

		internal SnapshotFileCommand(Snapshotter snapshotter)
		{
			this.snapshotter = snapshotter;
		}

		public CmdBase Command
		{
			get
			{
				return new Cmd("FILE", "Read or write configuration from/to file.",
					Execute,
					new MandatoryArgument("action", "Either {0} for load or {1} for save", Load, Save),
					new MandatoryArgument("filepath", "Path of xml file to read from or write to."));
			}
		}

		void Execute(UserArgumentValues args)
		{
			try
			{
				string filepath;
				args.GetValueForArgument("filepath", out filepath);
				string id;
				args.GetValueForArgument("action", out id);
				switch (id)
				{
					case Load:
						LoadSnapshot(filepath);
						break;
					case Save:
						SaveSnapshot(filepath);
						break;
					default:
						Console.WriteLine("Read the manual");
						break;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Encountered an error: " + ex.Message);
			}
		}

		void SaveSnapshot(string filepath)
		{
			// The id returned with the snapshot appears in the success message.
			ulong idOfLoadedSnapshot;
			var curSnapshot = snapshotter.GetCurrentSnapshot(out idOfLoadedSnapshot);
			if (SelectionLoader.GenerateAspect(curSnapshot, filepath, false))
				Console.WriteLine($"Saved snapshot {idOfLoadedSnapshot} to {filepath}");
			else
				Console.WriteLine($"Failed to save snapshot to '{filepath}'");
		}

		void LoadSnapshot(string filepath)
		{
			var snapshot = SelectionLoader.SelectSolution(filepath);
			// A null result from the loader skips applying the snapshot and reports failure, as
			// does a false return from the snapshotter.
			if (snapshot != null && snapshotter.PreConfigureFromAndLoadSnapshot(snapshot))
				Console.WriteLine($"Loaded snapshot from '{filepath}'");
			else
				Console.WriteLine($"Failed to load snapshot from '{filepath}'");
		}
	}
}
