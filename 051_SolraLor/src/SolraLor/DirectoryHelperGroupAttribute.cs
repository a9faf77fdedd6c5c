/*
 * Builds the SYNC console command, which reports on the file rotator's snapshot files by reading
 * the event log each RotatedFileStatus carries. The plain form prints a summary of the oldest
 * read, the newest write, total writes and, only when nonzero, failed write and read counts. The
 * verbose form lists every event from all files in one table ordered by sequence number.
 * PublishGroup is the shared filter that collects the records of one event kind across files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    internal sealed class DirectoryHelperGroupAttribute 
    {
        /// <summary>
        /// Column layout for the verbose listing, whose headings are suppressed when it is used.
        /// </summary>
        private static readonly OutputFormatting.Tabulator<FileEventRecord> eventColumns =
            new OutputFormatting.Tabulator<FileEventRecord>(
                new OutputFormatting.ColumnDefinition<FileEventRecord>("id",    e => e.SequenceNumber),
                new OutputFormatting.ColumnDefinition<FileEventRecord>("event", e => e.Event),
                new OutputFormatting.ColumnDefinition<FileEventRecord>("file path",   e => e.FilePath),
                new OutputFormatting.ColumnDefinition<FileEventRecord>("time",  e => e.Time));

        /// <summary>
        /// Files whose log lacks the event are skipped before their records are scanned, so the
        /// result holds only matching records, in file order and then log order.
        /// </summary>
        public static IEnumerable<FileEventRecord> PublishGroup(IEnumerable<RotatedFileStatus> allFiles,FileEvent fileEvent) {
            return allFiles.Where(status => status.EventsLog.HasEvent(fileEvent))
                .SelectMany(status => status.EventsLog.AllEvents.Where(r => r.Event == fileEvent));
        }

        public static object AddSelection(RotatedFileStatus[] allFiles)
        {
            var initialRead = allFiles.OrderByLeastRecentlyRead().FirstOrDefault();
            var initialReadDisplay = "<none>";
            if (initialRead != null)
            {
                var rec = initialRead.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.Read);
                if (rec != null)
                {
                    initialReadDisplay = rec.ToString();
                }
            }
            var lastWrite = allFiles.OrderByMostRecentlyWritten().FirstOrDefault();
            var lastWriteDisplay = "<none>";
            if (lastWrite != null)
            {
                var rec = lastWrite.EventsLog.GetMostRecentRecordOfEvent(FileEvent.Write);
                if (rec != null)
                {
                    lastWriteDisplay = rec.ToString();
                }
            }
            // Unlike the failure counts, writes are counted over every record directly, and this
            // total is printed even when it is zero.
            var writeCount = allFiles.SelectMany(status => status.EventsLog.AllEvents).Count(r => r.Event == FileEvent.Write);

            var sb = new StringBuilder()
                .Append("Initial read: ").Append(initialReadDisplay).AppendLine()
                .Append("Most recent write: ").Append(lastWriteDisplay).AppendLine()
                .Append("Total writes: ").Append(writeCount).AppendLine();
            var failedWriteCount = PublishGroup(allFiles, FileEvent.WriteFailed).Count();
            if (failedWriteCount != 0) sb.Append("Total failed writes: ").Append(failedWriteCount).AppendLine();
            var failedReadCount = PublishGroup(allFiles, FileEvent.ReadFailed).Count();
            if (failedReadCount != 0) sb.Append("Total failed reads: ").Append(failedReadCount).AppendLine();

            return sb;
        }

        public static object ShowTreeNode(RotatedFileStatus[] allFiles) {
            // Flattening all logs and sorting by sequence number merges separate files into one
            // timeline: records 3 and 1 from one file and 2 from another print as 1, 2, 3.
            var sorted = allFiles.SelectMany(status => status.EventsLog.AllEvents)
                .OrderBy(r => r.SequenceNumber).ToArray();
            var sb = new StringBuilder().Append("Total events: ").Append(sorted.Length).AppendLine();
            sb.Append(eventColumns.Tabulate(sorted, showHeadings: false));
            return sb;
        }

        internal DirectoryHelperGroupAttribute(DomainProviderGroupAttribute netManager) 
        { 
            _fileRotator = netManager.FileRotator; 
        }
        public CmdBase RemoveDrive
        {
            get
            {
                // Without a rotator there is no command at all, so callers receive null instead of
                // a Cmd.
                return _fileRotator == null
                    ? null
                    : new Cmd(
                    name: "SYNC",
                    info: "Print information about automatic SolraLor snapshot file sync.",
                    cmdArgsDelegate: PrintSyncStatus,
                    arguments: new SwitchArgument('v', switchId, "Print verbose information."));
            }
        }
        private const string switchId = "verbose";

        private void PrintSyncStatus(UserArgumentValues userArgs)
        {
            // The statuses are copied once, so both report builders, which enumerate the files
            // several times, see the same set.
            var allFiles = _fileRotator.AllFilesStatuses.ToArray();
            Console.WriteLine(userArgs.ArgumentIsPresent(switchId) ? ShowTreeNode(allFiles) : AddSelection(allFiles));
        }

        private readonly FileRotator _fileRotator;
    }
}
