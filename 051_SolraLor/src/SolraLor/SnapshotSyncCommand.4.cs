/*
 * Provides the SYNC command, which reports on the snapshot file rotation kept by the command
 * manager's file rotator. The static helpers take an array of rotated file statuses and build text
 * from their event logs. That text is either a summary of the first read, the latest write and
 * totals, or a verbose table of every event. The builders are returned as object and passed to
 * Console.WriteLine, which writes their text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
	internal sealed class SnapshotSyncCommand
	{
		const string Verbose = "verbose";
		readonly FileRotator fileRotator;
		internal SnapshotSyncCommand(CommandManager commandManager)
		{
			fileRotator = commandManager.FileRotator;
		}

		/// <summary>
		/// Shared by all instances, and each column reads one field of an event record.
		/// </summary>
		readonly static Tabulator<FileEventRecord> tabulator =
			new Tabulator<FileEventRecord>(
				new ColumnDefinition<FileEventRecord>("id", record => record.SequenceNumber),
				new ColumnDefinition<FileEventRecord>("event", record => record.Event),
				new ColumnDefinition<FileEventRecord>("file path", record => record.FilePath),
				new ColumnDefinition<FileEventRecord>("time", record => record.Time)
			);

		/// <summary>
		/// Only statuses whose log reports the event are searched, and just their records of that
		/// event are flattened into one sequence.
		/// </summary>
		public static IEnumerable<FileEventRecord> GetRecordsOfEvent(IEnumerable<RotatedFileStatus> fileStatuses, FileEvent fileEvent)
		{
			PriroraAssert.Assert(fileStatuses != null, "filesStatuses != null");
			return
				fileStatuses.Where(fileStatus => fileStatus.EventsLog.HasEvent(fileEvent))
					.SelectMany(fileStatus => fileStatus.EventsLog.AllEvents.Where(record => record.Event == fileEvent));
		}

		public static object GetSummary(RotatedFileStatus[] filesStatuses)
		{
			PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");
			var leastRecentlyUsed = filesStatuses.OrderByLeastRecentlyRead().FirstOrDefault();
			string mostLeastRead = "<none>";
			if (leastRecentlyUsed != null)
			{
				var leastRecentFileReadRecord = leastRecentlyUsed.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.Read);
				if (leastRecentFileReadRecord != null)
				{
					mostLeastRead = leastRecentFileReadRecord.ToString();
				}
			}

			var mostRecentlyUsed = filesStatuses.OrderByDescendingSequenceNumber().FirstOrDefault();
			string mostRecentlyWritten = "<none>";
			if (mostRecentlyUsed != null)
			{
				var mostRecentFileWriteRecord = mostRecentlyUsed.EventsLog.GetMostRecentRecordOfEvent(FileEvent.Write);
				if (mostRecentFileWriteRecord != null)
				{
					mostRecentlyWritten = mostRecentFileWriteRecord.ToString();
				}
			}

			// Counts writes across all files; for example, logs with three and two Write records
			// give "Total writes: 5".
			var totalWrites =
				filesStatuses.SelectMany(fileStatus => fileStatus.EventsLog.AllEvents).Count(record => record.Event == FileEvent.Write);
			var statusBuilder = new StringBuilder()
				.Append("Initial read: ").Append(mostLeastRead).AppendLine()
				.Append("Most recent write: ").Append(mostRecentlyWritten).AppendLine()
				.Append("Total writes: ").Append(totalWrites).AppendLine();

			// Failure lines appear only when their counts are non-zero.
			var totalFailedWrites = GetRecordsOfEvent(filesStatuses, FileEvent.WriteFail).Count();
			if (totalFailedWrites != 0)
				statusBuilder.Append("Total failed writes: ").Append(totalFailedWrites).AppendLine();

			var totalFailedReads = GetRecordsOfEvent(filesStatuses, FileEvent.ReadFail).Count();
			if (totalFailedReads != 0)
				statusBuilder.Append("Total failed reads: ").Append(totalFailedReads).AppendLine();

			return statusBuilder;
		}

		public static object GetVerboseStatus(RotatedFileStatus[] rotatedFilesStatuses)
		{
			PriroraAssert.Assert(rotatedFilesStatuses != null, "rotatedFilesStatuses != null");
			// Events from all files are merged and sorted by sequence number, giving one ordered
			// history.
			var events =
				rotatedFilesStatuses.SelectMany(file => file.EventsLog.AllEvents)
					.OrderBy(@event => @event.SequenceNumber)
					.ToArray();
			var statusBuilder = new StringBuilder()
				.Append("Total events: ").Append(events.Length).AppendLine();

			statusBuilder.Append(tabulator.Tabulate(events, false));

			return statusBuilder;
		}

		public CmdBase Command
		{
			get
			{
				// Without a file rotator no command is built and null is returned.
				if (fileRotator == null)
					return null;
				return new Cmd(
					"SYNC",
					"Print information about automatic SolraLor snapshot file sync.",
					PrintSyncStatus,
					new SwitchArgument('v', Verbose, "Print verbose information."));
			}
		}

		void PrintSyncStatus(UserArgumentValues args)
		{
			var currentLogStatuses = fileRotator.AllFilesStatuses.ToArray();
			Console.WriteLine(args.ArgumentIsPresent(Verbose)
				? GetVerboseStatus(currentLogStatuses)
				: GetSummary(currentLogStatuses));
		}
	}
}
