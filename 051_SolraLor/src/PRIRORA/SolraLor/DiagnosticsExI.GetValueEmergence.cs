/*
 * Reports on automatic snapshot file sync through the FileRotator taken from a SnapshotScheduler.
 * Command yields a command only when that rotator exists. Print copies every rotated file status
 * into an array once. It then prints either a summary or a detailed event table. The summary gives
 * the first read, the most recent write, the total writes and any failure counts. The detailed
 * table lists every event from all files in sequence-number order. FindEvents is the shared filter
 * that collects all records of one event kind across files, and the summary uses it for the
 * failure counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Holds snapshot file sync-specific diagnostic commands.
    /// </summary>
    internal sealed class DiagSnapshotFileSync
    {
        private const string verboseArgumentName = "verbose";
        /// <summary>
        /// Null when the scheduler has no file rotator; Command returns null in that case, so Print
        /// is only wired up when this is non-null.
        /// </summary>
        private readonly FileRotator tspifr;

        /// <summary>
        /// Constructs a new object which may be used to create diagnostic commands that interact with the dependency.
        /// </summary>
        /// <param name="sr">Dependency which manages automatic snapshotting.</param>
        internal DiagSnapshotFileSync(SnapshotScheduler sr)
        {
            // This will be null if no snapshot file is in use.
            this.tspifr = sr.FileRotator; 
        }

        /// <summary>
        /// Finds the specified FileEvent in all of the supplied RotatedFileStatuses.
        /// </summary>
        public static IEnumerable<FileEventRecord> FindEvents(IEnumerable<RotatedFileStatus> filesStatuses, FileEvent fileEvent)
        {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");
            // HasEvent first skips logs without the event, then SelectMany flattens the matching
            // records file by file; e.g. for WriteFail, file A with [Write, WriteFail] and file B
            // with [Read] yield one record, from A.
            return filesStatuses
                .Where(fileStatus => fileStatus.EventsLog.HasEvent(fileEvent))
                .SelectMany(fileStatus => fileStatus.EventsLog.AllEvents
                    .Where(eventRecord => eventRecord.Event == fileEvent));
        }

        /// <summary>
        /// Returns the StringBuilder typed as object, so Console.WriteLine prints its text through
        /// ToString.
        /// </summary>
        public static object GetSummary(RotatedFileStatus[] filesStatuses)
        {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");
            RotatedFileStatus firstFileStatus = filesStatuses.OrderByLeastRecentlyRead().FirstOrDefault();
            string firstRead = "<none>";
            if (firstFileStatus != null)
            {
                FileEventRecord firstReadEvent = firstFileStatus.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.Read);
                if (firstReadEvent != null)
                    firstRead = firstReadEvent.ToString();
            }

            // The most recent write is looked up only in the file that
            // OrderByDescendingSequenceNumber puts first, not across every file.
            RotatedFileStatus lastFileStatus = filesStatuses.OrderByDescendingSequenceNumber().FirstOrDefault();
            string lastWrite = "<none>";
            if (lastFileStatus != null)
            {
                FileEventRecord lastWriteEvent = lastFileStatus.EventsLog.GetMostRecentRecordOfEvent(FileEvent.Write);
                if (lastWriteEvent != null)
                    lastWrite = lastWriteEvent.ToString();
            }

            int writeEvents = filesStatuses.SelectMany(status => status.EventsLog.AllEvents
                    .Where(eventRecord => eventRecord.Event == FileEvent.Write))
                .Count();

            StringBuilder sb = new StringBuilder()
                .Append("Initial read: ").Append(firstRead).AppendLine()
                .Append("Most recent write: ").Append(lastWrite).AppendLine()
                .Append("Total writes: ").Append(writeEvents).AppendLine();

            // Failure lines are appended only when non-zero, so a run without failures prints just
            // the three lines above.
            int writeFailures = FindEvents(filesStatuses, FileEvent.WriteFail).Count();
            if (writeFailures != 0)
                sb.Append("Total failed writes: ").Append(writeFailures).AppendLine();

            int readFailures = FindEvents(filesStatuses, FileEvent.ReadFail).Count();
            if (readFailures != 0)
                sb.Append("Total failed reads: ").Append(readFailures).AppendLine();

            return sb;
        }

        public static object GetDetails(RotatedFileStatus[] rotatedFilesStatuses)
        {
            PriroraAssert.Assert(rotatedFilesStatuses != null, "rotatedFilesStatuses != null");

            // Events from all files are merged and sorted by their SequenceNumber, so rows from
            // different files interleave in event order.
            FileEventRecord[] allFileEventsSorted = rotatedFilesStatuses
                .SelectMany(rotatedFilesStatus => rotatedFilesStatus.EventsLog.AllEvents)
                .OrderBy(eventRecord => eventRecord.SequenceNumber)
                .ToArray();

            StringBuilder sb = new StringBuilder()
                .Append("Total events: ").Append(allFileEventsSorted.Length).AppendLine();

            // Rows use the four columns defined by the static tabulator at the end of the class,
            // without a header line.
            sb.Append(tabulator.Tabulate(allFileEventsSorted, includeHeader: false));
            return sb;
        }

        /// <summary>
        /// Command that allows snapshot file sync diagnostics to be called from a context command line if applicable.
        /// </summary>
        public CmdBase Command
        {
            get { return tspifr == null ? null : new Cmd("SYNC",
                "Print information about automatic SolraLor snapshot file sync.", Print,
                new SwitchArgument('v', verboseArgumentName, "Print verbose information.")); }
        }

        private void Print(UserArgumentValues args)
        {
            // Copying to an array enumerates AllFilesStatuses once, and GetSummary then walks that
            // same array several times.
            var statuses = tspifr.AllFilesStatuses.ToArray();
            // The verbose switch selects the full event table; without it the summary is printed.
            Console.WriteLine(args.ArgumentIsPresent(verboseArgumentName)
                ? GetDetails(statuses)
                : GetSummary(statuses));
        }

        // Define columns for formatted output of RotatedFileStatuses.
        private static readonly Tabulator<FileEventRecord> tabulator = new Tabulator<FileEventRecord>(
            new ColumnDefinition<FileEventRecord>("id", eventRecord => eventRecord.SequenceNumber),
            new ColumnDefinition<FileEventRecord>("event", eventRecord => eventRecord.Event),
            new ColumnDefinition<FileEventRecord>("file path", eventRecord => eventRecord.FilePath),
            new ColumnDefinition<FileEventRecord>("time", eventRecord => eventRecord.Time));
    }
}
