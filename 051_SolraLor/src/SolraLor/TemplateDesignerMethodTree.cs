/*
 * Reports on automatic snapshot file sync through the SYNC console command, using the FileRotator
 * taken from the ResourceLoaderMethodTree. PrintSyncInformation copies the statuses of all rotated
 * files into an array. Without -v it passes the array to SelectDockingPane, which summarises the
 * initial read, the most recent write and the write and failure counts. With -v it passes the
 * array to AllocateBookmark, which tabulates every recorded file event in sequence order.
 * CheckDatabase is the helper both reports can use to collect the records of one event kind across
 * all files.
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
    /// <summary>
    /// Reports information about automatic snapshot file sync via a command.
    /// </summary>
    internal sealed class TemplateDesignerMethodTree
    {
        /// <summary>
        /// Constructs a new instance of <see cref="TemplateDesignerMethodTree"/>
        /// </summary>
        /// <param name="fileSource"></param>
        internal TemplateDesignerMethodTree(ResourceLoaderMethodTree fileSource)
        {
            // The rotator is read once here; if it is null, DisconnectBitmap returns null and no
            // SYNC command is built.
            fileRotator = fileSource.FileRotator;
        }

        /// <summary>
        /// Gets the <see cref="CmdBase"/> for this <see cref="TemplateDesignerMethodTree"/>, or null when there is no file rotator.
        /// </summary>
        public CmdBase DisconnectBitmap
        {
            get
            {
                // Callers of this property must handle null, which it returns whenever there is no
                // rotator.
                return fileRotator == null
                    ? null
                    : new Cmd(
                        "SYNC",
                        "Print information about automatic SolraLor snapshot file sync.",
                        PrintSyncInformation,
                        new SwitchArgument(
                            'v',
                            VerboseArgument,
                            "Print verbose information.")
                    );
            }
        }

        /// <summary>
        /// Executes the action of <see cref="DisconnectBitmap"/> using the provided <see cref="UserArgumentValues"/>.
        /// </summary>
        /// <param name="args"></param>
        private void PrintSyncInformation(UserArgumentValues args)
        {
            // Copying the statuses into one array means the chosen report works over a single
            // fixed set of statuses.
            RotatedFileStatus[] rotatedFilesStatuses = fileRotator.AllFilesStatuses.ToArray();
            // Both report builders return a StringBuilder typed as object, and
            // Console.WriteLine(object) prints the text from its ToString.
            Console.WriteLine(
                args.ArgumentIsPresent(VerboseArgument)
                    ? AllocateBookmark(rotatedFilesStatuses)
                    : SelectDockingPane(rotatedFilesStatuses)
            );
        }


        private const string VerboseArgument = "verbose";
        private readonly FileRotator fileRotator;
        /// <summary>
        /// Static and shared by all instances; each of the four columns reads one field straight
        /// from a record.
        /// </summary>
        private static readonly Tabulator<FileEventRecord> EventsTabulator = new Tabulator<FileEventRecord>(
            new ColumnDefinition<FileEventRecord>[]
            {
                new ColumnDefinition<FileEventRecord>("id", record => record.SequenceNumber),
                new ColumnDefinition<FileEventRecord>("event", record => record.Event),
                new ColumnDefinition<FileEventRecord>("file path", record => record.FilePath),
                new ColumnDefinition<FileEventRecord>("time", record => record.Time)
            });


        public static IEnumerable<FileEventRecord> CheckDatabase(IEnumerable<RotatedFileStatus> filesStatuses, FileEvent fileEvent)
        {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");
            // HasEvent skips files that never logged the event before their full logs are scanned;
            // the matching records are concatenated file by file, in the order the statuses are
            // given.
            return filesStatuses
                .Where(status => status.EventsLog.HasEvent(fileEvent))
                .SelectMany(status => status.EventsLog.AllEvents.Where(record => record.Event == fileEvent));
        }


        public static object SelectDockingPane(RotatedFileStatus[] filesStatuses)
        {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");
            RotatedFileStatus firstToLastReadFile = filesStatuses.OrderByLeastRecentlyRead().FirstOrDefault();
            string firstToLastRead = "<none>";
            if (firstToLastReadFile != null)
            {
                FileEventRecord lastRead = firstToLastReadFile.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.ReadEntry);
                if (lastRead != null)
                {
                    firstToLastRead = lastRead.ToString();
                }
            }

            RotatedFileStatus writesSortedFile = filesStatuses.OrderByDescendingSequenceNumber().FirstOrDefault();
            string lastWrite = "<none>";
            if (writesSortedFile != null)
            {
                FileEventRecord lastWritten = writesSortedFile.EventsLog.GetMostRecentRecordOfEvent(FileEvent.WroteEntry);
                if (lastWritten != null)
                {
                    lastWrite = lastWritten.ToString();
                }
            }

            // Counts WroteEntry records across every file; for example, files with 3 and 2 writes
            // give "Total writes: 5".
            int numWritten = filesStatuses
                .SelectMany(status => status.EventsLog.AllEvents.Where(record => record.Event == FileEvent.WroteEntry))
                .Count();
            StringBuilder builder = new StringBuilder()
                .Append("Initial read: ").Append(firstToLastRead).AppendLine()
                .Append("Most recent write: ").Append(lastWrite).AppendLine()
                .Append("Total writes: ").Append(numWritten).AppendLine();

            int failedWrites = CheckDatabase(filesStatuses, FileEvent.FailedToWriteEntry)
                .Count();
            // Failure lines are added only when their count is not zero, so a summary with no
            // failures has just three lines.
            if (failedWrites != 0)
            {
                builder
                    .Append("Total failed writes: ").Append(failedWrites)
                    .AppendLine();
            }

            int failedReads = CheckDatabase(filesStatuses, FileEvent.FailedToReadEntry)
                .Count();

            if (failedReads != 0)
            {
                builder
                    .Append("Total failed reads: ").Append(failedReads)
                    .AppendLine();
            }
            return builder;
        }


        public static object AllocateBookmark(RotatedFileStatus[] rotatedFilesStatuses)
        {
            PriroraAssert.Assert(rotatedFilesStatuses != null, "rotatedFilesStatuses != null");

            // Events from all files are merged and sorted by SequenceNumber, so the table reads as
            // a single timeline whichever file logged each event.
            FileEventRecord[] events = rotatedFilesStatuses
                .SelectMany(status => status.EventsLog.AllEvents)
                .OrderBy(record => record.SequenceNumber)
                .ToArray();

            StringBuilder builder = new StringBuilder()
                .Append("Total events: ").Append(events.Length).AppendLine();
            // The events table is always tabulated with verbose set to false.
            builder.Append(EventsTabulator.Tabulate(events, false));
            return builder;
        }
    }
}
