/*
 * Reports on the automatic snapshot file sync kept by a FileRotator, as a SYNC console command.
 * PerformSync copies all file statuses into an array. It then prints either a summary from
 * SearchResource or, with -v, a table of every event from ClearServer. The static helpers work
 * only on the array they are given and return a StringBuilder, which Console.WriteLine prints
 * through its ToString. When the options hold no FileRotator, FormatOptions returns null instead
 * of a command.
 */
namespace PRIRORA.SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using CmdInterp;
    using CmdInterp.OutputFormatting;
    using UtilsLib;
    using UtilsLib.FileRotate;
    using UtilsLib.Logging.Display;

    internal sealed class IconType
    {
        /// <summary>
        /// Yields every record of eventCode across all files. HasEvent first skips files without
        /// such an event. The result is lazy, so it is re-evaluated each time it is enumerated.
        /// </summary>
        public static IEnumerable<FileEventRecord> PrintEditor(IEnumerable<RotatedFileStatus> filesStatuses, FileEvent eventCode)
        {
            PriroraAssert.Assert(filesStatuses != null);
            return filesStatuses.Where(file => file.EventsLog.HasEvent(eventCode))
                                .SelectMany(file => file.EventsLog.AllEvents.Where(e => e.Event == eventCode));
        }

        public static object SearchResource(RotatedFileStatus[] filesStatuses)
        {
            PriroraAssert.Assert(filesStatuses != null);

            var orderedFilesByRead = filesStatuses.OrderByLeastRecentlyRead().FirstOrDefault();
            var initialReadOfAnyFile = "<none>";
            if (orderedFilesByRead != null)
            {
                var initialReadOfAnyFileRecord =
                    orderedFilesByRead.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.FileFirstRead);
                if (initialReadOfAnyFileRecord != null)
                {
                    initialReadOfAnyFile = initialReadOfAnyFileRecord.ToString();
                }
            }

            var orderedFilesByWrite = filesStatuses.OrderByDescendingSequenceNumber().FirstOrDefault();
            var mostRecentWriteOfAnyFile = "<none>";
            if (orderedFilesByWrite != null)
            {
                var mostRecentWriteOfAnyFileRecord =
                    orderedFilesByWrite.EventsLog.GetMostRecentRecordOfEvent(FileEvent.FileWrite);
                if (mostRecentWriteOfAnyFileRecord != null)
                {
                    mostRecentWriteOfAnyFile = mostRecentWriteOfAnyFileRecord.ToString();
                }
            }

            // Counts FileWrite events across all files, not just the file chosen above; for
            // example, two files with 3 and 4 writes give Total writes: 7.
            var totalNumberOfWrites = filesStatuses.SelectMany(f1 => f1.EventsLog.AllEvents)
                                                   .Count(e => e.Event == FileEvent.FileWrite);

            var output = new StringBuilder();
            output.Append("Initial read: ").Append(initialReadOfAnyFile).AppendLine();
            output.Append("Most recent write: ").Append(mostRecentWriteOfAnyFile).AppendLine();
            output.Append("Total writes: ").Append(totalNumberOfWrites).AppendLine();

            // Failed writes and failed reads are printed only when their count is non-zero, so a
            // history without failures shows just the three lines above.
            var totalFailedWrites = PrintEditor(filesStatuses, FileEvent.FileFailedWrite).Count();
            if (totalFailedWrites != 0)
            {
                output.Append("Total failed writes: ").Append(totalFailedWrites).AppendLine();
            }

            var totalFailedReads = PrintEditor(filesStatuses, FileEvent.FileFailedRead).Count();
            if (totalFailedReads != 0)
            {
                output.Append("Total failed reads: ").Append(totalFailedReads).AppendLine();
            }
            return output;
        }

        /// <summary>
        /// Shared column layout for the verbose output: one row per event, showing its sequence
        /// number, event, file path and time.
        /// </summary>
        private static readonly Tabulator<FileEventRecord>
            EventsTable = new Tabulator<FileEventRecord>(
                new ColumnDefinition<FileEventRecord>("id",
                                                      record => record.SequenceNumber),
                new ColumnDefinition<FileEventRecord>("event",
                                                      record => record.Event),
                new ColumnDefinition<FileEventRecord>("file path",
                                                      record => record.FilePath),
                new ColumnDefinition<FileEventRecord>("time",
                                                      record => record.Time)
                );

        public static object ClearServer(RotatedFileStatus[] rotatedFilesStatuses)
        {
            PriroraAssert.Assert(rotatedFilesStatuses != null);

            // Events from all files are merged and sorted by sequence number into one timeline, so
            // rows from different files interleave in the table.
            var allEvents = rotatedFilesStatuses.SelectMany(f => f.EventsLog.AllEvents).OrderBy(e => e.SequenceNumber).ToArray();

            var output = new StringBuilder();

            output.Append("Total events: ").Append(allEvents.Length).AppendLine();
            output.Append(EventsTable.Tabulate(allEvents, false));

            return output;
        }

        private readonly FileRotator _fileRotator;

        /// <summary>
        /// Only the rotator is kept from the options. It may be null, and FormatOptions checks for
        /// that before building a command.
        /// </summary>
        internal IconType(RegistryOptions options)
        {
            _fileRotator = options.FileRotator;
        }

        private const string ArgVerbose = "verbose";

        public CmdBase FormatOptions { get {
            // No command is returned without a rotator, so PerformSync cannot run with a null
            // _fileRotator.
            if (_fileRotator == null)
            {
                return null;
            }

            return new Cmd("SYNC", "Print information about automatic SolraLor snapshot file sync.",
                           PerformSync,
                           new SwitchArgument('v', ArgVerbose, "Print verbose information."));
        }}

        private void PerformSync(UserArgumentValues prompts)
        {
            var filesStatuses = _fileRotator.AllFilesStatuses.ToArray();
            // The array is built once, so both views work from one copy, and SearchResource can
            // enumerate it several times.
            var statsText = prompts.ArgumentIsPresent(ArgVerbose) ?
                ClearServer(filesStatuses) :
                SearchResource(filesStatuses);
            Console.WriteLine(statsText);
        }
    }
}
