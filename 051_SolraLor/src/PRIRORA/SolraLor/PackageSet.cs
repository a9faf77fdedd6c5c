/*
 * Builds the SYNC console command, which reports the event history of the snapshot files kept by a
 * file rotator. The rotator is taken from the site when the object is built, and CleanBookmark
 * gives null instead of a command when it is null. On each run PrintSyncInfo reads the current
 * file statuses. With the verbose switch it prints every event in one table ordered by sequence
 * number; otherwise it prints a short summary of the earliest read, the latest write, the write
 * count and any failure counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace PRIRORA.SolraLor
{
    internal sealed class PackageSet
    {
        // ReSharper disable once StyleCop.SA1310
        private const string VerboseArgName = "verbose";

        private readonly FileRotator fileRotator;

        internal PackageSet(AssistantSite site)
        {
            this.fileRotator = site.FileRotator;
        }

        /// <summary>
        /// Static, so one tabulator with id, event, file path and time columns serves every
        /// instance.
        /// </summary>
        private static readonly Tabulator<FileEventRecord> eventsTabulator = new Tabulator<FileEventRecord>(new ColumnDefinition<FileEventRecord>("id", rfs => rfs.SequenceNumber), new ColumnDefinition<FileEventRecord>("event", rfs => rfs.Event), new ColumnDefinition<FileEventRecord>("file path", r => r.FilePath), new ColumnDefinition<FileEventRecord>("time", r => r.Time));

        /// <summary>
        /// Flattens the events of one kind across all files; the HasEvent filter drops files
        /// without that event before their logs are scanned.
        /// </summary>
        public static IEnumerable<FileEventRecord> JoinEditor(IEnumerable<RotatedFileStatus> filesStatuses, FileEvent fileEvent)
        {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");

            return filesStatuses.Where(fs => fs.EventsLog.HasEvent(fileEvent)).SelectMany(fs => fs.EventsLog.AllEvents.Where(e => e.Event == fileEvent));
        }

        public static object DisableConnection(RotatedFileStatus[] filesStatuses)
        {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");

            var leastRecentlyReadStatus = filesStatuses.OrderByLeastRecentlyRead().FirstOrDefault();
            string initialReadString = "<none>";

            if (leastRecentlyReadStatus != null)
            {
                var leastRecentRead = leastRecentlyReadStatus.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.Read);
                if (leastRecentRead != null)
                {
                    initialReadString = leastRecentRead.ToString();
                }
            }

            // The latest write is taken from the file first in descending sequence order, which
            // can be a different file from the one used above.
            var mostRecentWriteStatus = filesStatuses.OrderByDescendingSequenceNumber().FirstOrDefault();
            string mostRecentWriteString = "<none>";

            if (mostRecentWriteStatus != null)
            {
                var mostRecentWrite = mostRecentWriteStatus.EventsLog.GetMostRecentRecordOfEvent(FileEvent.Write);
                if (mostRecentWrite != null)
                {
                    mostRecentWriteString = mostRecentWrite.ToString();
                }
            }

            // Writes are counted across every file, and failures through JoinEditor; for example,
            // two files with 3 and 2 writes and no failures print Total writes: 5 and no failure
            // lines.
            var totalWrites = filesStatuses.SelectMany(fs => fs.EventsLog.AllEvents.Where(e => e.Event == FileEvent.Write)).Count();
            var totalFailedWrites = JoinEditor(filesStatuses, FileEvent.FailedWrite).Count();
            var totalFailedReads = JoinEditor(filesStatuses, FileEvent.FailedRead).Count();

            var message = new System.Text.StringBuilder()
                .Append("Initial read: ").Append(initialReadString).AppendLine()
                .Append("Most recent write: ").Append(mostRecentWriteString).AppendLine()
                .Append("Total writes: ").Append(totalWrites).AppendLine();

            // Failure lines are added only when their count is non-zero.
            if (totalFailedWrites != 0)
            {
                message.Append("Total failed writes: ").Append(totalFailedWrites).AppendLine();
            }

            if (totalFailedReads != 0)
            {
                message.Append("Total failed reads: ").Append(totalFailedReads).AppendLine();
            }

            // The StringBuilder is returned as object; Console.WriteLine prints it through
            // ToString.
            return message;
        }

        public static object ExtractActivity(RotatedFileStatus[] rotatedFilesStatuses)
        {
            PriroraAssert.Assert(rotatedFilesStatuses != null, "rotatedFilesStatuses != null");

            // Events from all files are merged and sorted by sequence number, so the table reads
            // in one overall order.
            var historicalRecords = rotatedFilesStatuses.SelectMany(fs => fs.EventsLog.AllEvents)
                .OrderBy(r => r.SequenceNumber)
                .ToArray();

            var eventsString = new System.Text.StringBuilder().Append("Total events: ").Append(historicalRecords.Length).AppendLine();
            eventsString.Append(eventsTabulator.Tabulate(historicalRecords, false));

            return eventsString;
        }

        public CmdBase CleanBookmark => this.fileRotator == null
            ? null
            : new Cmd("SYNC", "Print information about automatic SolraLor snapshot file sync.", PrintSyncInfo, new SwitchArgument('v', VerboseArgName, "Print verbose information."));

        private void PrintSyncInfo(UserArgumentValues args)
        {
            var rotatedFileStatuses = this.fileRotator.AllFilesStatuses.ToArray();

            // The verbose switch picks the full event table; otherwise the short summary is
            // printed.
            Console.WriteLine(args.ArgumentIsPresent(VerboseArgName) ? ExtractActivity(rotatedFileStatuses) : DisableConnection(rotatedFileStatuses));
        }
    }
}
