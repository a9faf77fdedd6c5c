/*
 * Adds a SYNC subcommand to the snapshot command level that reports on the files managed by the
 * file rotator taken from the imported stream activity service. When run, PrintSyncInfo takes one
 * array of file statuses and prints either a summary built by ShowTemplate or, with the verbose
 * switch, a full event table built by PublishContext. The summary combines the earliest read of
 * the least recently read file, the latest write of the most recently written file, a write count,
 * and failure counts gathered through PublishDialog. If the rotator is null, no command is
 * offered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Diagnostics.Snapshotting;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    /// <summary>
    /// Exported as a SnapshottingCommand so that the snapshot command level collects its Cmd as a
    /// subcommand.
    /// </summary>
    [Export(typeof(SnapshottingCommand))]
    internal sealed class BookmarkInvokerActivityService : SnapshottingCommand
    {
        private const string VerboseArgument = "verbose";

        private readonly FileRotator fileRotator;

        [ImportingConstructor]
        private BookmarkInvokerActivityService(AddinStreamActivityService fileSync)
        {
            // Only the rotator is kept; the service it came from is not stored.
            fileRotator = fileSync.FormatXmlFile;
        }

        /// <summary>
        /// Shared column layout for the verbose listing; each column reads one property of a
        /// record.
        /// </summary>
        private static readonly Tabulator<FileEventRecord>
            EventsTable = new Tabulator<FileEventRecord>(
                new ColumnDefinition<FileEventRecord>(
                    "id",
                    record => record.SequenceNumber),
                new ColumnDefinition<FileEventRecord>(
                    "event",
                    record => record.Event),
                new ColumnDefinition<FileEventRecord>(
                    "file path",
                    record => record.FilePath),
                new ColumnDefinition<FileEventRecord>(
                    "time",
                    record => record.Time)
                );

        /// <summary>
        /// Yields every record of the given event kind across all statuses. The HasEvent check
        /// skips logs that hold none of that kind before their records are scanned, and an empty
        /// status sequence yields an empty result.
        /// </summary>
        public static IEnumerable<FileEventRecord> PublishDialog(
            IEnumerable<RotatedFileStatus> rotatedFileStatuss,
            FileEvent fileEvent)
        {
            return rotatedFileStatuss.Where(
                c => c.EventsLog.HasEvent(fileEvent))
                .SelectMany(
                    c => c.EventsLog.AllEvents.Where(
                        r => r.Event == fileEvent));
        }

        public static object ShowTemplate(RotatedFileStatus[] statuses)
        {
            // Get the least recent read event.
            RotatedFileStatus readEvent = statuses.OrderByLeastRecentlyRead().FirstOrDefault();

            string readTime = "<none>";
            if (readEvent != null)
            {
                FileEventRecord eventRecord = readEvent.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.FileRead);
                if (eventRecord != null)
                {
                    readTime = eventRecord.ToString();
                }
            }

            // Get the most recent write event.
            RotatedFileStatus lastWriteEventRecord = statuses.OrderByMostRecentlyWritten().FirstOrDefault();

            string lastWriteTime = "<none>";
            if (lastWriteEventRecord != null)
            {
                FileEventRecord eventRecord = lastWriteEventRecord.EventsLog.GetMostRecentRecordOfEvent(FileEvent.FileWritten);
                if (eventRecord != null)
                {
                    lastWriteTime = eventRecord.ToString();
                }
            }

            // Get the number of total write events.
            int totalWriteEvents = statuses.SelectMany(c => c.EventsLog.AllEvents.Where(r => r.Event == FileEvent.FileWritten)).Count();

            var sb = new StringBuilder().Append("Initial read: ").Append(readTime).AppendLine()
                .Append("Most recent write: ").Append(lastWriteTime).AppendLine()
                .Append("Total writes: ").Append(totalWriteEvents).AppendLine();

            // Get the number of failed write events.
            int failedWrites = PublishDialog(statuses, FileEvent.FileOpenFailed).Count();
            // Failure lines are added only when their count is non-zero, so a clean run prints
            // just three lines.
            if (failedWrites != 0)
                sb.Append("Total failed writes: ").Append(failedWrites).AppendLine();

            // Get the number of failed read events.
            int failedReads = PublishDialog(statuses, FileEvent.FileReadFailed).Count();
            if (failedReads != 0)
                sb.Append("Total failed reads: ").Append(failedReads).AppendLine();

            return sb;
        }

        /// <summary>
        /// Merges the records of all files and sorts them by sequence number, so events from
        /// different files are interleaved in numbering order.
        /// </summary>
        public static object PublishContext(RotatedFileStatus[] rotatedFileStatuss)
        {
            FileEventRecord[] orderedRecords = rotatedFileStatuss.SelectMany(c => c.EventsLog.AllEvents).OrderBy(r => r.SequenceNumber).ToArray();
            var sb = new StringBuilder().Append("Total events: ").Append(orderedRecords.Length).AppendLine();
            sb.Append(EventsTable.Tabulate(orderedRecords, false));

            return sb;
        }

        public override CmdBase Cmd
        {
            get
            {
                // A null rotator makes this return null, and CommandLevel's WhereNotNull then
                // leaves SYNC out of the snapshot level.
                if (fileRotator == null)
                    return null;

                return new Cmd("SYNC",
                    "Print information about automatic SolraLor snapshot file sync.",
                    PrintSyncInfo,
                    new SwitchArgument('v', VerboseArgument, "Print verbose information."));
            }
        }

        private void PrintSyncInfo(UserArgumentValues args)
        {
            // The statuses are read once so that the chosen formatter works on a single fixed
            // array.
            RotatedFileStatus[] rotatedFileStatuss = fileRotator.AllFilesStatuses.ToArray();

            // Print file details to console.
            Console.WriteLine(
                args.ArgumentIsPresent(VerboseArgument) ? PublishContext(rotatedFileStatuss) : ShowTemplate(rotatedFileStatuss));
        }
    }
}
