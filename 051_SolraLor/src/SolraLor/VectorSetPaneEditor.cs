/*
 * Reports on automatic snapshot file sync from the statuses of a file rotator taken from a
 * SymbolInfoPaneEditor. The SYNC command exists only when that rotator is present. When run, it
 * copies all file statuses into an array and prints either a summary (DeployDeployment) or, with
 * the verbose switch, a table of every event in sequence order (OpenSolution). The static helpers
 * work on any status array. ExtractDrive collects the records of one event type across files,
 * which the summary uses for its failure counts.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

#endregion //Imports

namespace SolraLor
{
  internal sealed class VectorSetPaneEditor
  {
    #region Constructors

    internal VectorSetPaneEditor(SymbolInfoPaneEditor adapter)
    {
      // The rotator can be null here; ConnectNetwork checks for that before creating any command.
      fileRotator = adapter.FileRotator;
    }

    #endregion //Constructors

    #region Properties

    public CmdBase ConnectNetwork
    {
      get
      {
        // Returns null instead of a command when there is no rotator, so PrintSyncInformation,
        // reachable only through this command, never runs with a null rotator.
        return fileRotator == null
          ? null
          : new Cmd(
              "SYNC",
              "Print information about automatic SolraLor snapshot file sync.",
              PrintSyncInformation,
              new SwitchArgument(VerboseArgumentName.ToCharArray()[0], VerboseArgumentName, "Print verbose information.")
            );
      }
    }

    #endregion //Properties

    #region Methods

    #region Public

    public static IEnumerable<FileEventRecord> ExtractDrive(
      IEnumerable<RotatedFileStatus> filesStatuses,
      FileEvent fileEvent
    )
    {
      PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");
      // Files whose log lacks the event are skipped first; from the rest, every record of that
      // event is taken. A file with three failed writes therefore contributes three records.
      return
        filesStatuses
        .Where(status => status.EventsLog.HasEvent(fileEvent))
        .SelectMany(status => status.EventsLog.AllEvents.Where(record => record.Event == fileEvent));
    }

    public static object DeployDeployment(RotatedFileStatus[] filesStatuses)
    {
      PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");
      var firstToBeWritten = filesStatuses.OrderByLeastRecentlyRead().FirstOrDefault();
      var initialRead = "<none>";
      if (firstToBeWritten != null)
      {
        var firstRead = firstToBeWritten.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.Read);
        if (firstRead != null)
        {
          initialRead = firstRead.ToString();
        }
      }
      var lastWritten = filesStatuses.OrderByDescendingSequenceNumber().FirstOrDefault();
      var mostRecentWrite = "<none>";
      if (lastWritten != null)
      {
        var lastWrite = lastWritten.EventsLog.GetMostRecentRecordOfEvent(FileEvent.Written);
        if (lastWrite != null)
        {
          mostRecentWrite = lastWrite.ToString();
        }
      }
      // Counts Written records across every file's full log; an empty array gives "Total writes:
      // 0".
      var totalWrites = filesStatuses.SelectMany(status => status.EventsLog.AllEvents)
                                     .Count(record => record.Event == FileEvent.Written);
      var messageBuilder = new StringBuilder()
                              .Append("Initial read: ")
                              .Append(initialRead)
                              .AppendLine()
                              .Append("Most recent write: ")
                              .Append(mostRecentWrite)
                              .AppendLine()
                              .Append("Total writes: ")
                              .Append(totalWrites)
                              .AppendLine();
      // Failure lines are added only when their count is non-zero, so a run with no failures shows
      // just the three lines above.
      var totalFailedWrites = ExtractDrive(filesStatuses, FileEvent.FailedToWrite).Count();
      if (totalFailedWrites != 0)
      {
        messageBuilder.Append("Total failed writes: ")
                       .Append(totalFailedWrites)
                       .AppendLine();
      }
      var totalFailedReads = ExtractDrive(filesStatuses, FileEvent.FailedToRead).Count();
      if (totalFailedReads != 0)
      {
        messageBuilder.Append("Total failed reads: ")
                       .Append(totalFailedReads)
                       .AppendLine();
      }
      // The StringBuilder itself is returned as object; Console.WriteLine(object) prints its text
      // through ToString.
      return messageBuilder;
    }

    public static object OpenSolution(RotatedFileStatus[] rotatedFilesStatuses)
    {
      PriroraAssert.Assert(rotatedFilesStatuses != null, "rotatedFilesStatuses != null");
      // Events from all files are merged into one list ordered by sequence number, so records from
      // different files interleave in numbering order.
      var events =
        rotatedFilesStatuses
        .SelectMany(status => status.EventsLog.AllEvents)
        .OrderBy(record => record.SequenceNumber)
        .ToArray();
      var messageBuilder = new StringBuilder()
                              .Append("Total events: ")
                              .Append(events.Length)
                              .AppendLine();
      // The table is always rendered with verbose set to false, whatever switch the user gave.
      messageBuilder.Append(eventsTabulator.Tabulate(events, false));
      return messageBuilder;
    }

    #endregion //Public

    #region Private

    private void PrintSyncInformation(UserArgumentValues arguments)
    {
      // The statuses are copied into an array once, so the chosen report helper works on one fixed
      // set.
      RotatedFileStatus[] result = fileRotator.AllFilesStatuses.ToArray();
      Console.WriteLine(arguments.ArgumentIsPresent(VerboseArgumentName) ? OpenSolution(result) : DeployDeployment(result));
    }

    #endregion //Private

    #endregion //Methods

    #region Fields

    private const string VerboseArgumentName = "verbose";

    /// <summary>
    /// Static so that the static OpenSolution can use it; one instance serves every editor.
    /// </summary>
    private static readonly Tabulator<FileEventRecord> eventsTabulator = new Tabulator<FileEventRecord>(
      new ColumnDefinition<FileEventRecord>("id", record => record.SequenceNumber),
      new ColumnDefinition<FileEventRecord>("event", record => record.Event),
      new ColumnDefinition<FileEventRecord>("file path", record => record.FilePath),
      new ColumnDefinition<FileEventRecord>("time", record => record.Time)
      );

    private readonly FileRotator fileRotator;

    #endregion //Fields
  }
}
