/*
 * Implements the SYNC snapshotting command, which reports the read and write activity recorded by
 * the file rotator taken from the snapshotting engine. Execute takes one array snapshot of all
 * file statuses and passes it either to GetSummary, which derives first read, last write and event
 * counts, or to GetVerboseReport, which lists every event in a table. Both reports come back as
 * StringBuilder objects that Console.WriteLine turns into text through ToString. When no rotator
 * is available, the command definition is withheld.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Diagnostics.Snapshotting;
using PRIRORA.UtilsLib.FileRotate;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;

namespace SolraLor
{
    /// <summary>
    /// Command that displays information about SolraLor snapshot file sync.
    /// </summary>
    [Export(typeof(SnapshottingCommand))]
    sealed class SnapshotSyncCommand : SnapshottingCommand
    {
        /// <summary>Name of optional switch that'll request verbose output.</summary>
        const string VerboseSwitch = "verbose";

        /// <summary>
        /// Set once from the snapshotting info's GenerateContext. It may be null, which the Cmd
        /// getter checks before offering the command.
        /// </summary>
        readonly FileRotator fileRotator;

        /// <summary>Table layout used to print individual file events.</summary>
        static readonly Tabulator<FileEventRecord> EventsTabulator =
            new Tabulator<FileEventRecord>(
                                            new ColumnDefinition<FileEventRecord>("id", record => record.SequenceNumber),
                                            new ColumnDefinition<FileEventRecord>("event", record => record.Event),
                                            new ColumnDefinition<FileEventRecord>("file path", record => record.FilePath),
                                            new ColumnDefinition<FileEventRecord>("time", record => record.Time)
                                            );

        /// <inheritdoc cref="IHasDiagnosticsCommand.Cmd"/>
        public override CmdBase Cmd
        {
            get
            {
                // Returning null here means no command definition is offered. Execute is only
                // handed out through the Cmd built below, so it never runs with a null
                // fileRotator.
                if (fileRotator == null)
                {
                    // If there's no file rotator there's nothing useful for this command to do.
                    return null;
                }

                return new Cmd(
                                "SYNC",
                                "Print information about automatic SolraLor snapshot file sync.",
                                Execute,
                                new SwitchArgument(
                                                    'v',
                                                    VerboseSwitch,
                                                    "Print verbose information."
                                                    )
                                );
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="snapshotting">The SolraLor emulator's snapshotting engine.</param>
        [ImportingConstructor]
        SnapshotSyncCommand(EmulatorCollectionConditionInfo snapshotting)
        {
            this.fileRotator = snapshotting.GenerateContext;
        }

        /// <summary>
        /// Execution delegate for the command.
        /// </summary>
        void Execute(UserArgumentValues arguments)
        {
            // ToArray materializes the statuses once, since GetSummary enumerates them several
            // times.
            var statuses = fileRotator.AllFilesStatuses.ToArray();
            Console.WriteLine(arguments.ArgumentIsPresent(VerboseSwitch) ? GetVerboseReport(statuses) : GetSummary(statuses));
        }

        /// <summary>Returns the records of the given event from all files that have logged that event.</summary>
        public static IEnumerable<FileEventRecord> RecordsOfEvent(IEnumerable<RotatedFileStatus> statuses, FileEvent fileEvent)
        {
            // HasEvent skips files whose log lacks the event before their records are flattened,
            // so the result holds only matching records across all files.
            return statuses.Where(status => status.EventsLog.HasEvent(fileEvent))
                           .SelectMany(status => status.EventsLog.AllEvents.Where(record => record.Event == fileEvent));
        }

        /// <summary>Returns a summary of reads, writes and failures of the given files.</summary>
        public static object GetSummary(RotatedFileStatus[] statuses)
        {
            var leastRecentlyRead = statuses.OrderByLeastRecentlyRead().FirstOrDefault();
            var initialRead = "<none>";
            if (leastRecentlyRead != null)
            {
                var readRecord = leastRecentlyRead.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.FileRead);
                if (readRecord != null)
                {
                    initialRead = readRecord.ToString();
                }
            }

            // Most recent write, of any of the files...
            var mostRecentlyWritten = statuses.OrderByMostRecentlyWritten().FirstOrDefault();
            var lastWrite = "<none>";
            if (mostRecentlyWritten != null)
            {
                var writeRecord = mostRecentlyWritten.EventsLog.GetMostRecentRecordOfEvent(FileEvent.FileWritten);
                if (writeRecord != null)
                {
                    lastWrite = writeRecord.ToString();
                }
            }

            // Counts FileWritten records over every file; for example, two files with 3 and 2
            // writes give "Total writes: 5".
            var totalWrites = statuses.SelectMany(status => status.EventsLog.AllEvents.Where(record => record.Event == FileEvent.FileWritten)).Count();

            var report = new StringBuilder().Append("Initial read: ").Append(initialRead).AppendLine()
                                            .Append("Most recent write: ").Append(lastWrite).AppendLine()
                                            .Append("Total writes: ").Append(totalWrites).AppendLine();

            var writeFailures = RecordsOfEvent(statuses, FileEvent.FileWriteFailure).Count();
            // Failure lines appear only when their count is above zero, so a run with 1 write
            // failure and no read failures adds only "Total failed writes: 1".
            if (writeFailures > 0)
            {
                report.Append("Total failed writes: ").Append(writeFailures).AppendLine();
            }

            var readFailures = RecordsOfEvent(statuses, FileEvent.FileReadFailure).Count();
            if (readFailures > 0)
            {
                report.Append("Total failed reads: ").Append(readFailures).AppendLine();
            }

            return report;
        }

        /// <summary>Returns a table of all events of the given files, ordered by sequence number.</summary>
        public static object GetVerboseReport(RotatedFileStatus[] statuses)
        {
            // Events from all files are merged and sorted by SequenceNumber, so the table
            // interleaves files in sequence order instead of grouping them per file.
            var events = statuses.SelectMany(status => status.EventsLog.AllEvents).OrderBy(record => record.SequenceNumber).ToArray();

            var buffer = new StringBuilder().Append("Total events: ").Append(events.Length).AppendLine();

            buffer.Append(EventsTabulator.Tabulate(events, false));

            return buffer;
        }
    }
}
