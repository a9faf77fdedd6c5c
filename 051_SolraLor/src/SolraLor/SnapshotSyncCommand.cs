/*
 * Reports on the automatic snapshot file sync by reading the event logs of the files a FileRotator
 * returns. OnSync takes one array of file statuses and hands it either to GetSummary, which gives
 * the first read, the latest write and event counts, or to GetVerboseReport, which lists all
 * events as a table. The rotator comes from the owner given at construction, and the SYNC command
 * is offered only when it is not null.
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
      private const string VerboseArgument = "verbose";
      private readonly FileRotator fileRotator;

      internal SnapshotSyncCommand(DockingPaneTokenOutlineAttribute fileRotatorOwner)
      {
         fileRotator = fileRotatorOwner.FileRotator;
      }

      private static readonly Tabulator<FileEventRecord> EventsTabulator = new Tabulator<FileEventRecord>(
         new ColumnDefinition<FileEventRecord>("id", x => x.SequenceNumber),
         new ColumnDefinition<FileEventRecord>("event", x => x.Event),
         new ColumnDefinition<FileEventRecord>("file path", x => x.FilePath),
         new ColumnDefinition<FileEventRecord>("time", x => x.Time)
      );

      public static IEnumerable<FileEventRecord> GetEventsOfType(IEnumerable<RotatedFileStatus> filesStatuses, FileEvent fileEvent)
      {
         PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");

         // Files whose log lacks the event are skipped before their events are scanned; the result
         // is deferred, so each Count() by a caller runs the query again.
         return filesStatuses.
            Where(x => x.EventsLog.HasEvent(fileEvent)).
            SelectMany(x => x.EventsLog.AllEvents.Where(e => e.Event == fileEvent));
      }

      public static object GetSummary(RotatedFileStatus[] filesStatuses)
      {
         PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");

         RotatedFileStatus leastRecentlyRead = filesStatuses.OrderByLeastRecentlyRead().FirstOrDefault();
         string initialRead = "<none>";

         if (leastRecentlyRead != null)
         {
            FileEventRecord readRecord = leastRecentlyRead.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.Read);
            if (readRecord != null)
            {
               initialRead = readRecord.ToString();
            }
         }

         // The most recent write comes only from the first file in descending sequence order, so
         // Write records in other files are not considered for this line.
         RotatedFileStatus mostRecent = filesStatuses.OrderByDescendingSequenceNumber().FirstOrDefault();
         string mostRecentWrite = "<none>";

         if (mostRecent != null)
         {
            FileEventRecord writeRecord = mostRecent.EventsLog.GetMostRecentRecordOfEvent(FileEvent.Write);
            if (writeRecord != null)
            {
               mostRecentWrite = writeRecord.ToString();
            }
         }

         // Unlike the failure counts below, the write total is always printed; for example, two
         // files with three Write records each give "Total writes: 6".
         int totalWrites = filesStatuses.SelectMany(x => x.EventsLog.AllEvents.Where(e => e.Event == FileEvent.Write)).Count();
         StringBuilder summary = new StringBuilder().
            Append("Initial read: ").Append(initialRead).AppendLine().
            Append("Most recent write: ").Append(mostRecentWrite).AppendLine().
            Append("Total writes: ").Append(totalWrites).AppendLine();

         int failedWrites = GetEventsOfType(filesStatuses, FileEvent.WriteFailed).Count();
         if (failedWrites != 0)
         {
            summary.Append("Total failed writes: ").Append(failedWrites).AppendLine();
         }
         int failedReads = GetEventsOfType(filesStatuses, FileEvent.ReadFailed).Count();
         if (failedReads != 0)
         {
            summary.Append("Total failed reads: ").Append(failedReads).AppendLine();
         }

         // Returned as an object that is really a StringBuilder; Console.WriteLine(object) prints
         // it through ToString.
         return summary;
      }

      public static object GetVerboseReport(RotatedFileStatus[] rotatedFilesStatuses)
      {
         PriroraAssert.Assert(rotatedFilesStatuses != null, "rotatedFilesStatuses != null");

         // do a cross-rotation sorting at the end
         FileEventRecord[] allEvents = rotatedFilesStatuses.
            SelectMany(x => x.EventsLog.AllEvents).
            OrderBy(x => x.SequenceNumber).
            ToArray();

         // The count covers events merged from all rotated files, and the table is produced with
         // the tabulator's verbose flag off.
         StringBuilder report = new StringBuilder().Append("Total events: ").Append(allEvents.Length).AppendLine();

         report.Append(EventsTabulator.Tabulate(allEvents, false));

         return report;
      }

      public CmdBase Command
      {
         get
         {
            if (fileRotator == null)
            {
               // do not provide this command for non rotating file,
               // because it can cause an exception if no file is used
               // at all
               return null;
            }

            return new Cmd("SYNC", "Print information about automatic SolraLor snapshot file sync.",
               // ReSharper disable once ConvertClosureToMethodGroup
               x => OnSync(x),
               new SwitchArgument('v', VerboseArgument, "Print verbose information."));
         }
      }

      private void OnSync(UserArgumentValues arguments)
      {
         // ToArray fixes one set of statuses, so the chosen report works from a single list.
         RotatedFileStatus[] filesStatuses = fileRotator.AllFilesStatuses.ToArray();
         Console.WriteLine(arguments.ArgumentIsPresent(VerboseArgument) ? GetVerboseReport(filesStatuses) : GetSummary(filesStatuses));
      }
   }
}
