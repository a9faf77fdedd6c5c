/*
 * Builds an optional "SYNC" console command that reports file activity recorded by the FileRotator
 * taken from the options passed in. DeployAddin returns the command only when that rotator exists.
 * When the command runs, SaveConfig copies all file statuses into one array. It hands that array
 * either to CopyActivity, which prints a table of every event, or to FormatPciture, which prints a
 * short summary. Both formatters return their StringBuilder typed as object, and Console.WriteLine
 * prints it through ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.UtilsLib.FileRotate;
using CmdInterp = PRIRORA.CmdInterp;
using Cmd = PRIRORA.CmdInterp.Cmd;
using CmdBase = PRIRORA.CmdInterp.CmdBase;
using UserArgumentValues = PRIRORA.CmdInterp.UserArgumentValues;
using FileRotator = PRIRORA.UtilsLib.FileRotate.FileRotator;
using RotatedFileStatus = PRIRORA.UtilsLib.FileRotate.RotatedFileStatus;
using FileEventRecord = PRIRORA.UtilsLib.FileRotate.FileEventRecord;
using FileEvent = PRIRORA.UtilsLib.FileRotate.FileEvent;
using PriroraAssert = PRIRORA.UtilsLib.PriroraAssert;
using Tabulator = PRIRORA.CmdInterp.OutputFormatting.Tabulator<PRIRORA.UtilsLib.FileRotate.FileEventRecord>;

namespace SolraLor
{
    sealed class FileStreamPluginEventArgs
    {
        /// <summary>
        /// The switch name is used both when the argument is declared and when SaveConfig checks
        /// for it, so the two uses must stay identical.
        /// </summary>
        private const string VerboseFileEventArg = "verbose";

        /// <summary>
        /// This field can be null. DeployAddin checks it, and SaveConfig depends on the command
        /// never being built when it is null.
        /// </summary>
        private readonly FileRotator svmanager;

        internal FileStreamPluginEventArgs(PcitureEditorPluginEventArgs options)
        {
            svmanager = options.FileRotator;
        }

        public CmdBase DeployAddin
        {
            get
            {
                // Each read builds a new Cmd. Without a rotator it yields null, and the caller
                // receives and registers that null as is.
                return svmanager == null ? null : new Cmd(
                    "SYNC",
                    "Print information about automatic SolraLor snapshot file sync.",
                    SaveConfig,
                    new CmdInterp.Argument[]
                    {
                        new CmdInterp.SwitchArgument('v', VerboseFileEventArg, "Print verbose information.")
                    });
            }
        }

        private void SaveConfig(CmdInterp.UserArgumentValues options)
        {
            // Reading the statuses once with ToArray lets each formatter enumerate them several
            // times and see the same set every time.
            var entries = svmanager.AllFilesStatuses.ToArray();

            Console.WriteLine(
                options.ArgumentIsPresent(VerboseFileEventArg)
                    ? CopyActivity(entries)
                    : FormatPciture(entries));
        }

        /// <summary>
        /// The column order here sets the order of the verbose table. A single static instance is
        /// shared by every call to CopyActivity.
        /// </summary>
        private static readonly Tabulator VerboseTabulator = new Tabulator(new[]
        {
            new CmdInterp.OutputFormatting.ColumnDefinition<FileEventRecord>(
                "id", record => record.SequenceNumber),
            new CmdInterp.OutputFormatting.ColumnDefinition<FileEventRecord>(
                "event", record => record.Event),
            new CmdInterp.OutputFormatting.ColumnDefinition<FileEventRecord>(
                "file path", record => record.FilePath),
            new CmdInterp.OutputFormatting.ColumnDefinition<FileEventRecord>(
                "time", record => record.Time),
        });

        /// <summary>
        /// Flattens all records of one event type across every status. For example, take one status
        /// logging Write, WriteFailure, WriteFailure and another logging only Read. Asking for
        /// WriteFailure skips the second status through HasEvent and yields the two WriteFailure
        /// records. The assertion runs at call time, but the query runs again on every enumeration.
        /// </summary>
        public static IEnumerable<FileEventRecord> PublishQueue(
            IEnumerable<RotatedFileStatus> kscreateData,
            FileEvent eventType)
        {
            // Get all the records when eventType occurred on the files.
            PriroraAssert.Assert(
                kscreateData != null,
                "filesStatuses != null");
            return from status in kscreateData
                   where status.EventsLog.HasEvent(eventType)
                   from record in status.EventsLog.AllEvents
                   where record.Event == eventType
                   select record;
        }

        public static object FormatPciture(RotatedFileStatus[] kscreateData)
        {
            PriroraAssert.Assert(
                kscreateData != null,
                "filesStatuses != null");
            var leastRecentFileStatus = kscreateData.OrderByLeastRecentlyRead().FirstOrDefault();
            var firstRead = "<none>";
            if (leastRecentFileStatus != null)
            {
                // The chosen status may have no Read record; the placeholder then remains.
                var firstReadEvent = leastRecentFileStatus.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.Read);
                if (firstReadEvent != null)
                {
                    firstRead = firstReadEvent.ToString();
                }
            }

            var latestWrite = "<none>";
            // The most recent write is taken only from the first status in this ordering, not
            // searched across all statuses.
            var latestWriteStatus = kscreateData.OrderByDescendingSequenceNumber().FirstOrDefault();
            if (latestWriteStatus != null)
            {
                var latestWriteEvent = latestWriteStatus.EventsLog.GetMostRecentRecordOfEvent(FileEvent.Write);
                if (latestWriteEvent != null)
                {
                    latestWrite = latestWriteEvent.ToString();
                }
            }

            // This count includes Write records from every status, unlike the two lookups above.
            var successfulWritesCount = (from status in kscreateData
                                         from successfulWrite in status.EventsLog.AllEvents
                                         where successfulWrite.Event == FileEvent.Write
                                         select successfulWrite).Count();

            var sb =
                new StringBuilder()
                .Append("Initial read: ").Append(firstRead).AppendLine()
                .Append("Most recent write: ").Append(latestWrite).AppendLine()
                .Append("Total writes: ").Append(successfulWritesCount).AppendLine();

            // Failure lines appear only when their count is above zero, so a history without
            // failures prints just the three lines above.
            var failedWritesCount = PublishQueue(kscreateData, FileEvent.WriteFailure).Count();
            if (failedWritesCount > 0)
            {
                sb.Append("Total failed writes: ").Append(failedWritesCount).AppendLine();
            }

            var failedReadsCount = PublishQueue(kscreateData, FileEvent.ReadFailure).Count();
            if (failedReadsCount > 0)
            {
                sb.Append("Total failed reads: ").Append(failedReadsCount).AppendLine();
            }

            return sb;
        }

        public static object CopyActivity(RotatedFileStatus[] kscreateData)
        {
            PriroraAssert.Assert(
                kscreateData != null,
                "rotatedFilesStatuses != null");

            // Events from all statuses are merged into a single sequence-number order. With no
            // statuses the output is "Total events: 0" followed by the table for an empty set.
            var allRecords = (from status in kscreateData
                              from record in status.EventsLog.AllEvents
                              orderby record.SequenceNumber
                              select record)
                .ToArray();

            var sb = new StringBuilder().Append("Total events: ").Append(allRecords.Length).AppendLine();
            sb.Append(VerboseTabulator.Tabulate(allRecords, false));
            return sb;
        }
    }
}
