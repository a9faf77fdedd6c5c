/*
 * Reports on the file events recorded behind snapshot file sync, and gathers the snapshot commands
 * under one command level. ReferenceSiteEditorSerializer takes the FileRotator from a
 * StreamManagerEditorSerializer. When one exists, it offers a SYNC command that prints either a
 * short summary (first read, latest write, write count and failure counts) or a table of every
 * event across all files, sorted by sequence number. DriveScopeEditorSerializer creates three
 * command serializers and adds one command from each to a "SNAPshot" CmdLevel.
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
    internal sealed class ReferenceSiteEditorSerializer
    {
        private const string VerboseArgument = "verbose";

        /// <summary>
        /// Static and shared by all instances. It has a single column set, and GenerateAssembly
        /// calls Tabulate with verbose false.
        /// </summary>
        private static readonly Tabulator<FileEventRecord> eventsTabulator = new Tabulator<FileEventRecord>(
            new[]
            {
                new ColumnDefinition<FileEventRecord>(
                    "id",
                    c => c.SequenceNumber),

                new ColumnDefinition<FileEventRecord>(
                    "event",
                    c => c.Event),

                new ColumnDefinition<FileEventRecord>(
                    "file path",
                    c => c.FilePath),

                new ColumnDefinition<FileEventRecord>(
                    "time",
                    c => c.Time)
            }
        );

        /// <summary>
        /// Can be null when the stream manager has no rotator. DisconnectPage checks for that
        /// before it offers the command that uses this field.
        /// </summary>
        private readonly FileRotator fileRotator;

        internal ReferenceSiteEditorSerializer(StreamManagerEditorSerializer streamManager)
        {
            this.fileRotator = streamManager.FileRotator;
        }

        public CmdBase DisconnectPage
        {
            get
            {
                // With no file rotator this yields null instead of a command, and
                // DriveScopeEditorSerializer passes that value to AddCmd unchanged.
                return this.fileRotator != null
                    ? new Cmd(
                        "SYNC",
                        "Print information about automatic SolraLor snapshot file sync.",
                        PrintSyncStatus,
                        new SwitchArgument('v', ReferenceSiteEditorSerializer.VerboseArgument, "Print verbose information.")
                    )
                    : null;
            }
        }

        /// <summary>
        /// Returns every logged record whose event equals fileEvent across all files. Files whose
        /// log has no such event are skipped before their records are scanned. The query is lazy,
        /// so each Count() in LoadMenu walks the logs again.
        /// </summary>
        public static IEnumerable<FileEventRecord> UncheckStream(
            IEnumerable<RotatedFileStatus> filesStatuses,
            FileEvent fileEvent)
        {
            {
                var targetEvent = fileEvent;
                PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");
                return filesStatuses.
                    Where(fs => fs.EventsLog.HasEvent(targetEvent)).
                    SelectMany(fs => fs.EventsLog.AllEvents.Where(l => l.Event == targetEvent));
            }
        }

        public static object LoadMenu(
            RotatedFileStatus[] filesStatuses)
        {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");

            var initialRead = "<none>";
            // The first read is taken from the file ordered first by least recent read, using that
            // file's earliest Read record.
            var leastRecentlyReadFile = filesStatuses.OrderByLeastRecentlyRead().FirstOrDefault();
            if (leastRecentlyReadFile != null)
            {
                var readRecord = leastRecentlyReadFile.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.Read);
                if (readRecord != null)
                {
                    initialRead = readRecord.ToString();
                }
            }

            var mostRecentWrite = "<none>";
            // The latest write is taken from the file with the highest sequence number, using its
            // most recent Write record.
            var newestFile = filesStatuses.OrderByDescendingSequenceNumber().FirstOrDefault();
            if (newestFile != null)
            {
                var writeRecord = newestFile.EventsLog.GetMostRecentRecordOfEvent(FileEvent.Write);
                if (writeRecord != null)
                {
                    mostRecentWrite = writeRecord.ToString();
                }
            }

            // Write records are counted across all files. For example, files with 3 and 2 writes
            // give "Total writes: 5".
            var totalWrites = filesStatuses.
                SelectMany(fs => fs.EventsLog.AllEvents.Where(e => e.Event == FileEvent.Write)).
                Count();

            var output = new StringBuilder().
                Append("Initial read: ").Append(initialRead).AppendLine().
                Append("Most recent write: ").Append(mostRecentWrite).AppendLine().
                Append("Total writes: ").Append(totalWrites).AppendLine();

            // The failure lines appear only when their count is above zero, so a history with no
            // failures prints just the three lines above.
            var failedWrites = ReferenceSiteEditorSerializer.UncheckStream(filesStatuses, FileEvent.WriteFailed).Count();
            if (failedWrites > 0)
            {
                output.Append("Total failed writes: ").Append(failedWrites).AppendLine();
            }

            var failedReads = ReferenceSiteEditorSerializer.UncheckStream(filesStatuses, FileEvent.ReadFailed).Count();
            if (failedReads > 0)
            {
                output.Append("Total failed reads: ").Append(failedReads).AppendLine();
            }

            // Returns the StringBuilder itself; Console.WriteLine(object) prints it through
            // ToString.
            return output;
        }

        public static object GenerateAssembly(
            RotatedFileStatus[] rotatedFilesStatuses)
        {
            PriroraAssert.Assert(rotatedFilesStatuses != null, "rotatedFilesStatuses != null");

            // Events from all files are merged and sorted by sequence number, so the table follows
            // the order in which events were logged, whichever file holds them.
            var allEvents
                = rotatedFilesStatuses
                     .SelectMany(fs => fs.EventsLog.AllEvents)
                     .OrderBy(e => e.SequenceNumber)
                     .ToArray();

            var output
                = new StringBuilder()
                     .Append("Total events: ")
                     .Append(allEvents.Length)
                     .AppendLine();

            output.Append(eventsTabulator.Tabulate(allEvents, false));
            return output;
        }

        private void PrintSyncStatus(UserArgumentValues arguments)
        {
            // The statuses are copied to an array once, so either report is built from one
            // consistent set.
            var filesStatuses = this.fileRotator.AllFilesStatuses.ToArray();
            Console.WriteLine(arguments.ArgumentIsPresent(ReferenceSiteEditorSerializer.VerboseArgument)
                ? GenerateAssembly(filesStatuses)
                : LoadMenu(filesStatuses));
        }
    }

    internal class DriveScopeEditorSerializer
    {
        private readonly CmdLevel cmdLevel = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");

        internal DriveScopeEditorSerializer(
            PRIRORA.SolraLor.Snapshotting.Snapshotter snapshotter,
            PRIRORA.SolraLor.Domains.DomainsManager domainsManager,
            PRIRORA.SolraLor.IProvidesLocalHost localHostProvider,
            PRIRORA.SolraLor.Logicals.IProvidesLogicalsHost logicalsHostProvider,
            StreamManagerEditorSerializer streamManager)
        {
            // The snapshot command shares the snapshotter with the state command below and gets
            // the domain and host providers as well.
            var snapshotEditorSerializer
                = new AssistantContextEditorSerializer(snapshotter, domainsManager, localHostProvider, logicalsHostProvider);

            this.cmdLevel.AddCmd(snapshotEditorSerializer.GenerateAssembly);

            var stateEditorSerializer = new MemoryScopeEditorSerializer(snapshotter);

            this.cmdLevel.AddCmd(stateEditorSerializer.UncheckStream);

            var readingSiteEditorSerializer = new ReferenceSiteEditorSerializer(streamManager);

            // Adds null here when the stream manager has no file rotator, because DisconnectPage
            // returns null in that case.
            this.cmdLevel.AddCmd(readingSiteEditorSerializer.DisconnectPage);
        }

        internal CmdLevel Cmd
        {
            get
            {
                return this.cmdLevel;
            }
        }
    }
}
