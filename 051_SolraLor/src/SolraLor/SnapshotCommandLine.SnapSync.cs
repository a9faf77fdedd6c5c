/*
 * Reports on the file events recorded by the FileRotator taken from a ControlLayout, either as a
 * short summary or, with the "v" switch, as a table of every event. The SYNC command is built only
 * when that rotator exists; otherwise Command returns null. PrintSyncInfo copies the rotator's
 * file statuses into an array and passes it to GetSummary or GetVerboseReport. Those two methods
 * are static and use only the array they receive. Both return a StringBuilder typed as object,
 * which Console.WriteLine prints through ToString.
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
        #region Members

        private const string verboseSwitch = "verbose";
        private readonly FileRotator fileRotator;

        #endregion

        #region Constructor

        internal SnapshotSyncCommand(ControlLayout logSnapshotterShim)
        {
            fileRotator = logSnapshotterShim.FileRotator;
        }

        #endregion

        #region Form

        /// <summary>
        /// Shared by all instances. Each row shows an event record's sequence number, event kind,
        /// file path and time, in that column order.
        /// </summary>
        private static readonly Tabulator<FileEventRecord> eventsTable =
            new Tabulator<FileEventRecord>(
                new ColumnDefinition<FileEventRecord>("id", eventRecord => eventRecord.SequenceNumber),
                new ColumnDefinition<FileEventRecord>("event", eventRecord => eventRecord.Event),
                new ColumnDefinition<FileEventRecord>("file path", eventRecord => eventRecord.FilePath),
                new ColumnDefinition<FileEventRecord>("time", eventRecord => eventRecord.Time));

        #endregion

        #region Properties

        public CmdBase Command
        {
            get
            {
                // Code that registers this command receives null here whenever the ControlLayout
                // had no rotator.
                if (fileRotator == null)
                {
                    return null;
                }

                return new Cmd("SYNC", "Print information about automatic SolraLor snapshot file sync.",
                    PrintSyncInfo, new SwitchArgument('v', verboseSwitch, "Print verbose information."));
            }
        }

        #endregion

        #region Methods

        private void PrintSyncInfo(UserArgumentValues args)
        {
            var files = fileRotator.AllFilesStatuses.ToArray();
            System.Console.WriteLine(args.ArgumentIsPresent(verboseSwitch)
                ? GetVerboseReport(files)
                : GetSummary(files));
        }

        public static IEnumerable<FileEventRecord> GetEventsOf(IEnumerable<RotatedFileStatus> filesStatuses, FileEvent fileEventType)
        {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");
            // Files without the event are skipped first, then the matching records of the
            // remaining files are flattened into one sequence in file order. For example, a file
            // with three FailedToRead records adds three to the count.
            return filesStatuses.Where(eventsLogger =>
            {
                return eventsLogger.EventsLog.HasEvent(fileEventType);
            }).SelectMany(eventsLogger =>
            {
                return eventsLogger.EventsLog.AllEvents.Where(fileEvent =>
                {
                    return fileEvent.Event == fileEventType;
                });
            });
        }

        public static object GetSummary(RotatedFileStatus[] filesStatuses)
        {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");
            var initialRead = filesStatuses.OrderByLeastRecentlyRead().FirstOrDefault();
            var initialReadStr = "<none>";
            if (initialRead != null)
            {
                var initialReadEvent = initialRead.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.OpenToRead);
                if (initialReadEvent != null)
                {
                    initialReadStr = initialReadEvent.ToString();
                }
            }

            var mostRecentWrite = filesStatuses.OrderByDescendingSequenceNumber().FirstOrDefault();
            var mostRecentWriteStr = "<none>";
            if (mostRecentWrite != null)
            {
                var mostRecentWriteEvent = mostRecentWrite.EventsLog.GetMostRecentRecordOfEvent(FileEvent.ArchiveWriteIntoNew);
                if (mostRecentWriteEvent != null)
                {
                    mostRecentWriteStr = mostRecentWriteEvent.ToString();
                }
            }

            // Counts ArchiveWriteIntoNew records across every file, not only the file chosen
            // above. Files with 2, 0 and 1 such records give Total writes: 3, and an empty array
            // gives 0.
            var totalWrites = filesStatuses.SelectMany(eventsLogger => eventsLogger.EventsLog.AllEvents.Where(fileEvent =>
            {
                return fileEvent.Event == FileEvent.ArchiveWriteIntoNew;
            })).Count();

            var report = new StringBuilder()
                         .Append("Initial read: ").Append(initialReadStr).AppendLine()
                         .Append("Most recent write: ").Append(mostRecentWriteStr).AppendLine()
                         .Append("Total writes: ").Append(totalWrites).AppendLine();

            var failedWrites = GetEventsOf(filesStatuses, FileEvent.FailedToWriteIntoNew).Count();
            // Failure lines are left out entirely when their count is zero, while the three lines
            // above always appear.
            if (failedWrites != 0)
            {
                report.Append("Total failed writes: ").Append(failedWrites).AppendLine();
            }

            var failedReads = GetEventsOf(filesStatuses, FileEvent.FailedToRead).Count();
            if (failedReads != 0)
            {
                report.Append("Total failed reads: ").Append(failedReads).AppendLine();
            }
            return report;
        }

        public static object GetVerboseReport(RotatedFileStatus[] rotatedFilesStatuses)
        {
            PriroraAssert.Assert(rotatedFilesStatuses != null, "rotatedFilesStatuses != null");
            // Events from all files are merged and ordered by sequence number, so records from
            // different files interleave in numeric order.
            var allEvents = rotatedFilesStatuses.SelectMany(eventsLogger =>
            {
                return eventsLogger.EventsLog.AllEvents;
            }).OrderBy(eventRecord => eventRecord.SequenceNumber).ToArray();

            var report = new StringBuilder().Append("Total events: ").Append(allEvents.Length).AppendLine();
            report.Append(SnapshotSyncCommand.eventsTable.Tabulate(allEvents, false));

            return report;
        }
        #endregion
    }
}
