/*
 * Builds a console command that reports on the event logs of rotated snapshot files, either as a
 * short summary or, with the verbose switch, as a table of every event. The command exists only
 * when the rotator source supplied a rotator; otherwise the property returns null. When the
 * command runs, the handler copies the rotator's file statuses into an array once and passes it to
 * one of two static formatters. Each formatter returns a StringBuilder, which Console.WriteLine
 * prints through its ToString.
 */
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using PRIRORA.CmdInterp;
    using PRIRORA.CmdInterp.OutputFormatting;
    using PRIRORA.UtilsLib;

    /// <remarks>Thread-safe.</remarks>
    internal sealed class AddinTypeDirectoryManager
    {
        private const string VerboseArgument = "verbose";
        /// <summary>
        /// May be null when the source has no rotator; SaveReference checks this before building
        /// the command.
        /// </summary>
        private readonly FileRotator fileRotator;

        internal AddinTypeDirectoryManager(ToolboxInfoDirectoryManager fileRotatorSource)
        {
            fileRotator = fileRotatorSource.FileRotator;
        }

        /// <summary>
        /// Static, so every instance shares one column layout; only the verbose listing in
        /// BatchBuildServer uses it.
        /// </summary>
        private static readonly Tabulator<FileEventRecord> eventsTabulator = new Tabulator<FileEventRecord>
        (
            new ColumnDefinition<FileEventRecord>("id", record => record.SequenceNumber),
            new ColumnDefinition<FileEventRecord>("event", record => record.Event),
            new ColumnDefinition<FileEventRecord>("file path", record => record.FilePath),
            new ColumnDefinition<FileEventRecord>("time", record => record.Time)
        );

        /// <summary>
        /// Keeps only the records of the given event. The HasEvent filter skips a file's log before
        /// its AllEvents is scanned. The query is lazy, so each Count() by a caller runs it again.
        /// </summary>
        public static IEnumerable<FileEventRecord> SortStore(IEnumerable<RotatedFileStatus> filesStatuses, FileEvent fileEvent)
        {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");

            return
                from fileStatus in filesStatuses
                where fileStatus.EventsLog.HasEvent(fileEvent)
                from record in fileStatus.EventsLog.AllEvents
                where record.Event == fileEvent
                select record;
        }

        public static object DisconnectEditor(RotatedFileStatus[] filesStatuses)
        {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");

            var fileStatusReadFirst = FileStatusExtensions.OrderByLeastRecentlyRead(filesStatuses).FirstOrDefault();
            string firstRead = "<none>";
            if (fileStatusReadFirst != null)
            {
                var recordReadFirst = fileStatusReadFirst.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.StartAccess);
                if (recordReadFirst != null)
                {
                    firstRead = recordReadFirst.ToString();
                }
            }

            // Takes the file with the highest sequence number and its latest EndAccess record as
            // the most recent write.
            var fileStatusWrittenLast = FileStatusExtensions.OrderByDescendingSequenceNumber(filesStatuses).FirstOrDefault();
            string lastWrite = "<none>";
            if (fileStatusWrittenLast != null)
            {
                var recordWrittenLast = fileStatusWrittenLast.EventsLog.GetMostRecentRecordOfEvent(FileEvent.EndAccess);
                if (recordWrittenLast != null)
                {
                    lastWrite = recordWrittenLast.ToString();
                }
            }

            // Counts every EndAccess record across all files, so each completed access counts as
            // one write.
            var totalWrites =
                filesStatuses.
                SelectMany(fileStatus => fileStatus.EventsLog.AllEvents.Where(record => record.Event == FileEvent.EndAccess)).
                Count();

            var stringBuilder = new StringBuilder();
            stringBuilder.
            
            Append("Initial read: ").Append(firstRead).AppendLine().
            Append("Most recent write: ").Append(lastWrite).AppendLine().
            Append("Total writes: ").Append(totalWrites).AppendLine();

            // A failure line is added only when its count is non-zero, so a run with no
            // ErrorWriting records prints just the three lines above.
            int totalFailedWrites = AddinTypeDirectoryManager.SortStore(filesStatuses, FileEvent.ErrorWriting).Count();
            if (totalFailedWrites != 0)
            {
                stringBuilder.
                Append("Total failed writes: ").Append(totalFailedWrites).
                AppendLine();
            }

            int totalFailedReads = AddinTypeDirectoryManager.SortStore(filesStatuses, FileEvent.ErrorReading).Count();
            if (totalFailedReads != 0)
            {
                stringBuilder.
                Append("Total failed reads: ").Append(totalFailedReads).
                AppendLine();
            }

            return stringBuilder;
        }

        public static object BatchBuildServer(RotatedFileStatus[] rotatedFilesStatuses)
        {
            PriroraAssert.Assert(rotatedFilesStatuses != null, "rotatedFilesStatuses != null");

            // Merges the records of all files into one list ordered by sequence number, so the
            // table interleaves files rather than grouping them.
            var records =
                rotatedFilesStatuses.
                SelectMany(fileStatus => fileStatus.EventsLog.AllEvents).
                OrderBy(record => record.SequenceNumber).ToArray();

            var stringBuilder = new StringBuilder();
            stringBuilder.
            Append("Total events: ").Append(records.Length).AppendLine();

            stringBuilder.Append(AddinTypeDirectoryManager.eventsTabulator.Tabulate(records));

            return stringBuilder;
        }

        public CmdBase SaveReference
        {
            get
            {
                // No rotator means no command; a new Cmd is built on each get otherwise.
                if (fileRotator == null)
                {
                    return null;
                }

                return new Cmd
                (
                    "SYNC",
                    "Print information about automatic SolraLor snapshot file sync.",
                    PrintSyncInformation,
                    new SwitchArgument
                    (
                        'v',
                        AddinTypeDirectoryManager.VerboseArgument,
                        "Print verbose information.",
                        Array.Empty<object>()
                    )
                );
            }
        }

        private void PrintSyncInformation(UserArgumentValues arguments)
        {
            // Taking one array means both formatters work on the same fixed set of statuses, even
            // if the rotator changes meanwhile.
            var rotatedFilesStatuses = fileRotator.AllFilesStatuses.ToArray();
            Console.WriteLine
            (
                arguments.ArgumentIsPresent(AddinTypeDirectoryManager.VerboseArgument)
                ? BatchBuildServer(rotatedFilesStatuses)
                : AddinTypeDirectoryManager.DisconnectEditor(rotatedFilesStatuses)
            );
        }
	}
}
