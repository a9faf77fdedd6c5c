/*
 * Implements the SYNC snapshotting command, which reports on the file rotator taken from the
 * NetFileSynchronizer. BuildString reads all rotated file statuses once and prints either a
 * summary from MakeString or a full event table from MakeVerboseString. The table's column layout
 * is built once in the static constructor and shared by every instance.
 */
namespace PRIRORA.SolraLor.Diagnostics.Snapshotting
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Text;
    using CmdInterp;
    using CmdInterp.OutputFormatting;
    using UtilsLib.FileRotate;

    [Export(typeof(SnapshottingCommand))]
    internal sealed class SnapshotSyncCommand : SnapshottingCommand
    {
        const string verbosityArgumentName = "verbose";
        /// <summary>
        /// Static and built once, since the columns depend only on FileEventRecord and not on any
        /// instance.
        /// </summary>
        static readonly Tabulator< FileEventRecord > tabulator;
        readonly FileRotator fileRotator;

        [ImportingConstructor]
        SnapshotSyncCommand(SolraLor.Snapshotting.FileSync.NetFileSynchronizer parent) { fileRotator = parent.FileRotator; }

        static SnapshotSyncCommand()
        {
            tabulator = new Tabulator< FileEventRecord >(
                new ColumnDefinition< FileEventRecord >("id", (FileEventRecord r) => r.SequenceNumber),
                new ColumnDefinition< FileEventRecord >("event", (FileEventRecord r) => r.Event),
                new ColumnDefinition< FileEventRecord >("file path", (FileEventRecord r) => r.FilePath),
                new ColumnDefinition< FileEventRecord >("time", (FileEventRecord r) => r.Time));
        }

        /// <summary>
        /// Uses the per-file HasEvent check to skip logs without that event before scanning their
        /// records; the result is lazy and flattened across files in status order.
        /// </summary>
        public static IEnumerable< FileEventRecord > GetEventsOfType(
            IEnumerable< RotatedFileStatus > statuses, FileEvent eventType)
        {
            return statuses
                .Where(status => status.EventsLog.HasEvent(eventType))
                .SelectMany(status => status.EventsLog.AllEvents.Where(record => record.Event == eventType));
        }

        public static object MakeString(RotatedFileStatus[] statuses)
        {
            var leastRecentFileStatus = statuses.OrderByLeastRecentlyRead().FirstOrDefault();
            string leastRecent = "<none>";

            if (leastRecentFileStatus != null)
            {
                var record = leastRecentFileStatus.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.Read);
                if (record != null) leastRecent = record.ToString();
            }

            var mostRecentFileStatus = statuses.OrderByMostRecentlyWritten().FirstOrDefault();
            string mostRecent = "<none>";

            if (mostRecentFileStatus != null)
            {
                var record = mostRecentFileStatus.EventsLog.GetMostRecentRecordOfEvent(FileEvent.Write);
                if (record != null) mostRecent = record.ToString();
            }

            // Counts Write events across every file, for example 3 in one log and 2 in another
            // give "Total writes: 5".
            int totalWrites = statuses
                .SelectMany(status => status.EventsLog.AllEvents.Where(record => record.Event == FileEvent.Write))
                .Count();

            var output = new System.Text.StringBuilder()
                .Append("Initial read: ").Append(leastRecent).AppendLine()
                .Append("Most recent write: ").Append(mostRecent).AppendLine()
                .Append("Total writes: ").Append(totalWrites).AppendLine();

            int writeFails = GetEventsOfType(statuses, FileEvent.FailedWrite).Count();
            if (writeFails != 0) output.Append("Total failed writes: ").Append(writeFails).AppendLine();

            int readFails = GetEventsOfType(statuses, FileEvent.FailedRead).Count();
            if (readFails != 0) output.Append("Total failed reads: ").Append(readFails).AppendLine();

            return output;
        }

        /// <summary>
        /// Merges all files' events and sorts them by SequenceNumber, so the table shows one order
        /// across files rather than per-file order.
        /// </summary>
        public static object MakeVerboseString(RotatedFileStatus[] statuses)
        {
            FileEventRecord[] events =
                statuses
                    .SelectMany(status => status.EventsLog.AllEvents)
                    .OrderBy(record => record.SequenceNumber)
                    .ToArray();

            StringBuilder output = new StringBuilder()
                .Append("Total events: ").Append(events.Length).AppendLine();

            output.Append(tabulator.Tabulate(events, false));
            return output;
        }

        public override CmdBase Cmd
        {
            get
            {
                // Returns null instead of a command when the parent has no file rotator.
                if (fileRotator == null) return null;

                return new Cmd
                    (
                        "SYNC",
                        "Print information about automatic SolraLor snapshot file sync.",
                        this.BuildString,
                        new SwitchArgument('v', verbosityArgumentName, "Print verbose information.")
                    );
            }
        }

        void BuildString(UserArgumentValues argumentValues)
        {
            // The statuses are materialised once, so the summary's several passes and the verbose
            // listing all see the same set.
            var fileStatusesArray = fileRotator.AllFilesStatuses.ToArray();
            Object toPrint = argumentValues.ArgumentIsPresent(verbosityArgumentName) ?
                MakeVerboseString(fileStatusesArray) :
                MakeString(fileStatusesArray);
            Console.WriteLine(toPrint);
        }
    }
}
