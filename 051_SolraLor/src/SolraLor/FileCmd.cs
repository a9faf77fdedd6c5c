/*
 * Exposes a FILE command that either saves the current snapshot to an XML file or loads one and
 * applies it through the snapshotter. RunFile chooses the path from the action argument, and both
 * paths print success or failure.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using System;

namespace SolraLor
{
	internal sealed class FileCmd
	{
		private const string FileLoadStr = "l";

		private const string FileSaveStr = "s";

		private readonly Snapshotter snapshotter;

		internal FileCmd(Snapshotter snapshotter)
		{
			this.snapshotter = snapshotter;
		}

		public CmdBase File => new Cmd("FILE", "Read or write configuration from/to file.", RunFile, new Argument[2]
		{
			new MandatoryArgument("action", "Either {0} for load or {1} for save", FileLoadStr, FileSaveStr),
			new MandatoryArgument("filepath", "Path of xml file to read from or write to.")
		});

		private void RunFile(UserArgumentValues userArgValues)
		{
			try
			{
				userArgValues.GetValueForArgument("filepath", out string value);
				userArgValues.GetValueForArgument("action", out string value2);
				// Matching is exact and case-sensitive, so "L" or "load" reaches the default
				// message.
				switch (value2)
				{
				case FileLoadStr:
					FileLoad(value);
					break;
				case FileSaveStr:
					FileSave(value);
					break;
				default:
					Console.WriteLine("Read the manual");
					break;
				}
			}
			catch (Exception ex)
			{
				// Exceptions thrown on either path end here, with their message printed.
				Console.WriteLine("Encountered an error: " + ex.Message);
			}
		}

		private void FileSave(string filepath)
		{
			// The session id is read only so the success message can name the saved snapshot.
			Snapshot currentSnapshot = snapshotter.GetCurrentSnapshot(out var sessionId);
			if (DatabaseHelper.SaveDatabaseToFile(currentSnapshot, filepath, false))
			{
				Console.WriteLine($"Saved snapshot {sessionId} to {filepath}");
			}
			else
			{
				Console.WriteLine("Failed to save snapshot to '" + filepath + "'");
			}
		}

		private void FileLoad(string filepath)
		{
			Snapshot snapshotItem = DatabaseHelper.LoadDatabaseFromFile(filepath);
			// The snapshotter is called only when the file produced a snapshot. A null load and a
			// false return both lead to the same failure message.
			if (snapshotItem != null && snapshotter.PreConfigureFromAndLoadSnapshot(snapshotItem))
			{
				Console.WriteLine("Loaded snapshot from '" + filepath + "'");
			}
			else
			{
				Console.WriteLine("Failed to load snapshot from '" + filepath + "'");
			}
		}
	}
}
