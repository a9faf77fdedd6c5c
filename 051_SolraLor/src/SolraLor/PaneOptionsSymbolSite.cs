/*
 * Provides a console command that reports the history of rotated snapshot files, namely the reads,
 * writes and failures recorded in each file's event log. The command exists only when the registry
 * loader supplies a file rotator. The handler copies all file statuses into an array and hands it
 * to either the summary builder or the verbose builder. Both builders are static and return a
 * StringBuilder, which Console.WriteLine prints through ToString. The summary uses RebuildPath to
 * count failures, while the verbose form lists every event in sequence-number order.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SolraLor
{
    /// <summary>
    /// Prints the information related to saved snapshots and syncs.
    /// </summary>
    internal sealed class PaneOptionsSymbolSite
    {
        /// <summary>
        /// The verbose command parameter symbol.
        /// </summary>
        private const string VerboseSymbol = "verbose";

        /// <summary>
        /// The referenced file rotator.
        /// </summary>
        private readonly FileRotator fileRotator;
        internal PaneOptionsSymbolSite(RegistryLoaderSymbolSite registryLoader)
        {
            fileRotator = registryLoader.FileRotator;
        }
        /// <summary>
        /// Static and shared across instances; it is built once and reused by the verbose builder.
        /// </summary>
        private static readonly Tabulator<FileEventRecord> eventsTabulator = new Tabulator<FileEventRecord>(
            new ColumnDefinition<FileEventRecord>("id", r => r.SequenceNumber),
            new ColumnDefinition<FileEventRecord>("event", r => r.Event),
            new ColumnDefinition<FileEventRecord>("file path", r => r.FilePath),
            new ColumnDefinition<FileEventRecord>("time", r => r.Time)
        );
        /// <summary>
        /// Collects, across all files, the log records of one event kind; the HasEvent pre-filter
        /// skips files without that event. The result is lazy, so each caller's Count enumerates
        /// the logs again.
        /// </summary>
        public static IEnumerable<FileEventRecord> RebuildPath(IEnumerable<RotatedFileStatus> filesStatuses, FileEvent fileEvent)
        {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");
            return filesStatuses.Where(
                fileStatus => fileStatus.EventsLog.HasEvent(fileEvent)
            ).SelectMany(
                fileStatus => fileStatus.EventsLog.AllEvents.Where(
                    e => e.Event == fileEvent
                )
            );
        }
        public static object DisconnectBitmap(RotatedFileStatus[] filesStatuses)
        {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");

            RotatedFileStatus lastReadFile = filesStatuses.OrderByLeastRecentlyRead().FirstOrDefault();
            string readTime = "<none>";
            if (lastReadFile != null)
            {
                FileEventRecord lastReadRecord = lastReadFile.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.RequestedRead);
                if (lastReadRecord != null)
                {
                    readTime = lastReadRecord.ToString();
                }
            }

            RotatedFileStatus lastWrittenToFile = filesStatuses.OrderByDescendingSequenceNumber().FirstOrDefault();
            string writeTime = "<none>";
            if (lastWrittenToFile != null)
            {
                FileEventRecord lastWriteRecord = lastWrittenToFile.EventsLog.GetMostRecentRecordOfEvent(FileEvent.RequestedWrite);
                if (lastWriteRecord != null)
                {
                    writeTime = lastWriteRecord.ToString();
                }
            }

            // Counts RequestedWrite records over all files; for example, two files that logged 3
            // and 2 writes give 5.
            int totalWrites = filesStatuses.SelectMany(fileStatus => fileStatus.EventsLog.AllEvents).Count(
                e => e.Event == FileEvent.RequestedWrite
            );

            StringBuilder activeSnapshot = new StringBuilder().Append("Initial read: ").Append(readTime).AppendLine()
                 .Append("Most recent write: ").Append(writeTime).AppendLine()
                 .Append("Total writes: ").Append(totalWrites).AppendLine();

            int totalFailedWrites = RebuildPath(filesStatuses, FileEvent.FailedWrite).Count();
            // Failure lines are appended only when their count is non-zero, so a history without
            // failures shows just the three base lines.
            if (totalFailedWrites != 0)
            {
                activeSnapshot.Append("Total failed writes: ").Append(totalFailedWrites).AppendLine();
            }
            int totalFailedReads = RebuildPath(filesStatuses, FileEvent.FailedRead).Count();
            if (totalFailedReads != 0)
            {
                activeSnapshot.Append("Total failed reads: ").Append(totalFailedReads).AppendLine();
            }
            return activeSnapshot;
        }

        public static object DisposeFunction(RotatedFileStatus[] rotatedFilesStatuses)
        {
            PriroraAssert.Assert(rotatedFilesStatuses != null, "rotatedFilesStatuses != null");

            // Merges every file's events into one array ordered by sequence number, so the table
            // runs in sequence order across the rotated files, whichever file logged each event.
            FileEventRecord[] allEvents = rotatedFilesStatuses.SelectMany(
                fileStatus => fileStatus.EventsLog.AllEvents
            ).OrderBy(e => e.SequenceNumber).ToArray();

            StringBuilder verboseSnapshot = new StringBuilder().Append("Total events: ").Append(allEvents.Length).AppendLine();
            verboseSnapshot.Append(eventsTabulator.Tabulate(allEvents, false));
            return verboseSnapshot;
        }
        public CmdBase ConnectNode
        {
            get
            {
                // Without a rotator no command is produced, and null is returned to the caller.
                if (fileRotator == null)
                {
                    return null;
                }
                return new Cmd(
                    "SYNC",
                    "Print information about automatic SolraLor snapshot file sync.",
                    PrintSyncInformation,
                    new SwitchArgument('v', VerboseSymbol, "Print verbose information.")
                );
            }
        }
        private void PrintSyncInformation(UserArgumentValues arguments)
        {
            // The statuses are materialized once, so whichever builder runs works on a fixed
            // array.
            RotatedFileStatus[] allFileStatuses = fileRotator.AllFilesStatuses.ToArray();

            Console.WriteLine(
                arguments.ArgumentIsPresent(VerboseSymbol) ? DisposeFunction(
                    allFileStatuses
                ) : DisconnectBitmap(allFileStatuses)
            );
        }
    }
}
