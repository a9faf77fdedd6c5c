/*
 * Registers a snapshotting command that reports on automatic snapshot file sync by reading the
 * status of every file a FileRotator tracks. PrintSyncInfo copies those statuses once and prints
 * either a short summary of reads, writes and failures or, with -v, a table of every recorded
 * event. The rotator comes from the injected SelectionTypeMemoryResolver, and when it is null the
 * Cmd property returns null instead of a command.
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
    [Export(typeof(SnapshottingCommand))]
    internal sealed class SnapshotSyncCommand : SnapshottingCommand
    {
        [ImportingConstructor]
        private SnapshotSyncCommand(SelectionTypeMemoryResolver source)
        {
            fileRotator = source.ViewPartition;
        }

        /// <summary>
        /// One row per event record with four columns; it is static because the column layout does
        /// not depend on any instance.
        /// </summary>
        private static readonly Tabulator<FileEventRecord> EventsTable = new Tabulator<FileEventRecord>(
                                      new ColumnDefinition<FileEventRecord>(
                                            "id", rk => rk.SequenceNumber),
                                      new ColumnDefinition<FileEventRecord>(
                                            "event", rk => rk.Event),
                                      new ColumnDefinition<FileEventRecord>(
                                            "file path", rk => rk.FilePath),
                                      new ColumnDefinition<FileEventRecord>(
                                            "time", rk => rk.Time));

        public static IEnumerable<FileEventRecord> EventsOfType(
                   IEnumerable<RotatedFileStatus> statuses, FileEvent fileEvent)
        {
            // Files whose log lacks the event are skipped, and the rest are flattened into their
            // matching events, so two files holding 2 and 1 Error records yield 3 records.
            return statuses.Where(rk => rk.EventsLog.HasEvent(fileEvent)).SelectMany(rk
                                          => rk.EventsLog.AllEvents.Where(uf => uf.Event == fileEvent));
        }

        public override CmdBase Cmd
        {
            get
            {
                // PrintSyncInfo dereferences fileRotator, so null is returned in place of a
                // command when none was supplied.
                return fileRotator == null ? null
                     : new Cmd("SYNC", "Print information about automatic SolraLor snapshot file sync.",
                               PrintSyncInfo,
                               new SwitchArgument('v', ArgVerbose, "Print verbose information."));
            }
        }

        private void PrintSyncInfo(UserArgumentValues args)
        {
            // Statuses are copied into an array once because the summary walks them several times.
            var statuses = fileRotator.AllFilesStatuses.ToArray();
            Console.WriteLine(args.ArgumentIsPresent(ArgVerbose)
                                  ? ListAllEvents(statuses) : Summarize(statuses));
        }

        public static object Summarize(RotatedFileStatus[] statuses)
        {
            var leastRecentlyRead = statuses.OrderByLeastRecentlyRead().FirstOrDefault();
            var initialReadText = "<none>";
            if (leastRecentlyRead != null)
            {
                var initialRead = leastRecentlyRead.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.Read);
                if (initialRead != null)
                {
                    initialReadText = initialRead.ToString();
                }
            }

            // In the same way, the most recently written file supplies the newest Write record.
            var mostRecentlyWritten = statuses.OrderByMostRecentlyWritten().FirstOrDefault();
            string recentWriteText = "<none>";
            if (mostRecentlyWritten != null)
            {
                var recentWrite = mostRecentlyWritten.EventsLog.GetMostRecentRecordOfEvent(FileEvent.Write);
                if (recentWrite != null)
                {
                    recentWriteText = recentWrite.ToString();
                }
            }

            // Writes are counted across all files; for example, files with 3 and 2 Write records
            // give "Total writes: 5".
            var totalWrites = statuses.SelectMany(rk => rk.EventsLog.AllEvents.Where(uf => uf.Event == FileEvent.Write)).Count();
            var text = new StringBuilder().Append("Initial read: ").Append(initialReadText).AppendLine()
                                         .Append("Most recent write: ").Append(recentWriteText).AppendLine()
                                         .Append("Total writes: ").Append(totalWrites).AppendLine();
            var failedWrites = EventsOfType(statuses, FileEvent.Error).Count();
            // Failure lines appear only when their count is non-zero, so an error-free summary has
            // exactly three lines.
            if (failedWrites != 0)
            {
                text.Append("Total failed writes: ").Append(failedWrites).AppendLine();
            }

            var failedReads = EventsOfType(statuses, FileEvent.ReadError).Count();
            if (failedReads != 0)
            {
                text.Append("Total failed reads: ").Append(failedReads).AppendLine();
            }

            // The StringBuilder is returned as object, and Console.WriteLine(object) prints it
            // through ToString.
            return text;
        }

        public static object ListAllEvents(RotatedFileStatus[] statuses)
        {
            var events
                     = statuses.SelectMany(rk => rk.EventsLog.AllEvents).OrderBy(rk => rk.SequenceNumber).ToArray();
            var text = new StringBuilder().Append("Total events: ")
                                         .Append(events.Length)
				                         .AppendLine();
            text.Append(EventsTable.Tabulate(events, false));
            return text;
        }
        
        private readonly FileRotator fileRotator;
        
        private const string ArgVerbose = "verbose";
    }
}
