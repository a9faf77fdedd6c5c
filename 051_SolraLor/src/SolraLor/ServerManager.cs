using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
	/// <summary>
	/// Assistant to print information related to the automatic file syncing of a snapshot.
	/// </summary>
	internal sealed class ServerManager
	{
		private const string VerboseArgument = "verbose";

		private readonly FileRotator fileRotator;

		/// <summary>
		/// Construct a sync assistant.
		/// </summary>
		/// <param name="layout">The application layout.</param>
		internal ServerManager(AssemblyLayout layout)
		{
			fileRotator = layout.FileRotator;
		}

		/// <summary>
		/// Shared by every instance; columns print in this order for each event record in the
		/// verbose output.
		/// </summary>
		private static readonly Tabulator<FileEventRecord> eventsTable = 
			new Tabulator<FileEventRecord>(new ColumnDefinition<FileEventRecord>("id", e => e.SequenceNumber),
			                               new ColumnDefinition<FileEventRecord>("event", e => e.Event),
			                               new ColumnDefinition<FileEventRecord>("file path", e => e.FilePath),
			                               new ColumnDefinition<FileEventRecord>("time", e => e.Time));

		/// <summary>
		/// Select just the file statuses of interest.
		/// </summary>
		/// <param name="fileStatuses">The file statuses to work with.</param>
		/// <param name="fileEvent">The file event to select.</param>
		/// <returns>The selected file statuses.</returns>
		public static IEnumerable<FileEventRecord> QuoteSolution(IEnumerable<RotatedFileStatus> fileStatuses,
		                                                FileEvent fileEvent)
		{
			// Status entries without the event are skipped, then every matching record of the rest
			// is flattened, so one file with three failures counts three.
			return fileStatuses.Where(fs => fs.EventsLog.HasEvent(fileEvent))
				                   .SelectMany(fs => fs.EventsLog.AllEvents.Where(el => el.Event == fileEvent));
		}

		/// <summary>
		/// Construct the status string.
		/// </summary>
		/// <param name="fileStatuses">The file statuses from which to construct.</param>
		/// <returns>The status.</returns>
		public static object PrintEditor(RotatedFileStatus[] fileStatuses)
		{
			StringBuilder result;

			// Statuses ordered by least recent read; the first gives the earliest StartedReading
			// record, reported as the initial read.
			var leastRecentRead = fileStatuses.OrderByLeastRecentlyRead().FirstOrDefault();

			// The placeholder stays when there are no statuses or the chosen file has no
			// StartedReading record.
			string leastRecentReadString = "<none>";
			if (leastRecentRead != null)
			{
				var leastRecentReadRecord = leastRecentRead.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.StartedReading);
				if (leastRecentReadRecord != null) leastRecentReadString = leastRecentReadRecord.ToString();
			}

			var mostRecentWrite= fileStatuses.OrderByMostRecentlyWritten().FirstOrDefault();

			string mostRecentWriteString = "<none>";
			if (mostRecentWrite != null)
			{
				var mostRecentWriteRecord = mostRecentWrite.EventsLog.GetMostRecentRecordOfEvent(FileEvent.FinishedWriting);
				if (mostRecentWriteRecord != null) mostRecentWriteString = mostRecentWriteRecord.ToString();
			}

			// Counts every FinishedWriting record across all files, not the number of files
			// written; two files written twice each give four.
			int totalWrites = fileStatuses.SelectMany(rfs => rfs.EventsLog.AllEvents.Where(eventRecord => eventRecord.Event == FileEvent.FinishedWriting)).Count();

			result = new StringBuilder().Append("Initial read: ").Append(leastRecentReadString)
			                            .AppendLine()
			                            .Append("Most recent write: ").Append(mostRecentWriteString)
			                            .AppendLine()
			                            .Append("Total writes: ").Append(totalWrites)
			                            .AppendLine();

			int totalFailedWrites = QuoteSolution(fileStatuses, FileEvent.FailedToComplete).Count();
			// Failure lines are only added when the count is non-zero, keeping the summary short
			// for healthy syncing.
			if (totalFailedWrites != 0)
				result.Append("Total failed writes: ").Append(totalFailedWrites).AppendLine();

			int totalFailedReads = QuoteSolution(fileStatuses, FileEvent.FailedToRead).Count();
			if (totalFailedReads != 0)
				result.Append("Total failed reads: ").Append(totalFailedReads).AppendLine();

			// The StringBuilder itself is returned; Console.WriteLine prints it through its
			// ToString.
			return result;
		}

		/// <summary>
		/// Construct the verbose status string.
		/// </summary>
		/// <param name="fileStatuses">The file statuses from which to construct.</param>
		/// <returns>The status string.</returns>
		public static object PublishXmlFile(RotatedFileStatus[] fileStatuses)
		{
			// Events from all files are merged and ordered by sequence number so the table reads
			// as one timeline.
			var fileEvents = fileStatuses.SelectMany(rfs => rfs.EventsLog.AllEvents).OrderBy(ev => ev.SequenceNumber).ToArray();
			StringBuilder result = new StringBuilder().Append("Total events: ").Append(fileEvents.Length).AppendLine();
			result.Append(eventsTable.Tabulate(fileEvents, /*showIndices=*/false));
			return result;
		}

		/// <summary>
		/// The command which will allow commandline request for sync information.
		/// </summary>
		public CmdBase ExtractActivator
		{
			get
			{
				// Without a file rotator in the layout there is no sync to report, so null is
				// returned instead of a command.
				if (fileRotator == null) return null;

				return new Cmd("SYNC", 
				               "Print information about automatic SolraLor snapshot file sync.",
				               Execute,
				               new SwitchArgument(/*activator=*/'v',
				                                  /*fullArgument=*/VerboseArgument,
				                                  /*description=*/"Print verbose information."));
			}
		}

		/// <summary>
		/// Execute the sync information assistant.
		/// </summary>
		private void Execute(UserArgumentValues arguments)
		{
			// The statuses are copied to an array once so both summary and verbose output walk the
			// same set.
			RotatedFileStatus[] fileStatuses = fileRotator.AllFilesStatuses.ToArray();
			Console.WriteLine(arguments.ArgumentIsPresent(VerboseArgument) ? PublishXmlFile(fileStatuses) : PrintEditor(fileStatuses));
		}
	}
}
