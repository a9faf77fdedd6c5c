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
    /// <summary>
    /// Snapshot files events log print command.
    /// </summary>
    internal sealed class Database_PrintEventsLogs 
    {
        private const string VerboseArg = "verbose";

        private readonly FileRotator fileRotator;  

        internal Database_PrintEventsLogs( IconCollectionDatabaseEditor snapshotSync ) 
        {
            // Null when the editor has no rotator; the Command property then yields no command.
            fileRotator = snapshotSync.FileRotator;
        }

        private static readonly Tabulator<FileEventRecord> eventsTabulator = new Tabulator<FileEventRecord>(
            new ColumnDefinition<FileEventRecord>( "id", c => c.SequenceNumber ),
            new ColumnDefinition<FileEventRecord>( "event", c => c.Event ),
            new ColumnDefinition<FileEventRecord>( "file path", c => c.FilePath ),
            new ColumnDefinition<FileEventRecord>( "time", c => c.Time )
        );

        /// <summary>
        /// Selects events of the given type from the given files statuses.
        /// </summary>
        /// <param name="filesStatuses"> The files statuses to query. </param>
        /// <param name="eventType"> The event type to select. </param>
        /// <returns> An IEnumerable of filtered event records. </returns>
        public static IEnumerable<FileEventRecord> SelectEvents( IEnumerable<RotatedFileStatus> filesStatuses, FileEvent eventType ) 
        {
            // Files whose log lacks the event are skipped before their events are expanded, so
            // they add no records.
            PriroraAssert.Assert( filesStatuses != null, "filesStatuses != null" );

            return filesStatuses
                .Where( s => s.EventsLog.HasEvent( eventType ) )
                .SelectMany( s => s.EventsLog.AllEvents.Where( e => e.Event == eventType ) );
        }

        /// <summary>
        /// Create a summary string of a most relevant information in the given file-statuses.
        /// </summary>
        /// <param name="filesStatuses"> The file statuses to query. </param>
        /// <returns> The summary information. </returns>
        public static object CreateSummary( RotatedFileStatus[] filesStatuses ) 
        {
            PriroraAssert.Assert( filesStatuses != null, "filesStatuses != null" );

            // Read and write ends come from different orderings: the initial read uses the least
            // recently read file, the latest write the highest sequence number.
            RotatedFileStatus leastRecentFile = filesStatuses.OrderByLeastRecentlyRead().FirstOrDefault();
            string leastRecent = "<none>";   
            if( leastRecentFile != null ) 
            {
                FileEventRecord leastRecentReadEvent = leastRecentFile.EventsLog.GetLeastRecentRecordOfEvent( FileEvent.Read );
                if( leastRecentReadEvent != null ) 
                {
                    leastRecent = leastRecentReadEvent.ToString();
                }
            }

            RotatedFileStatus mostRecentFile = filesStatuses.OrderByDescendingSequenceNumber().FirstOrDefault();
            string mostRecent = "<none>";
            if( mostRecentFile != null ) 
            {
                FileEventRecord mostRecentWriteEvent = mostRecentFile.EventsLog.GetMostRecentRecordOfEvent( FileEvent.Write );
                if( mostRecentWriteEvent != null ) 
                {
                    mostRecent = mostRecentWriteEvent.ToString();
                }
            }

            // Counts write events across every file, not only the most recent one.
            int writes = filesStatuses
                .SelectMany(s => s.EventsLog.AllEvents.Where( e => e.Event == FileEvent.Write ))
                .Count();

            StringBuilder summary = new StringBuilder()
                .Append("Initial read: "      ).Append(leastRecent ).AppendLine()
                .Append("Most recent write: " ).Append(mostRecent  ).AppendLine()
                .Append("Total writes: "      ).Append(writes      );

            // Failed write and failed read lines appear only when their count is non-zero, so a
            // clean log prints three lines.
            int failedWrites = SelectEvents(
                filesStatuses, FileEvent.FailedWrite ).Count();
            if( failedWrites != 0 ) 
            {
                summary.AppendLine().Append( "Total failed writes: " ).Append( failedWrites );
            }

            int failedReads = SelectEvents(
                filesStatuses, FileEvent.FailedRead ).Count();
            if( failedReads != 0 ) 
            {
                summary.AppendLine().Append( "Total failed reads: " ).Append( failedReads );
            }

            // Returns the builder itself; Console.WriteLine(object) prints it through ToString.
            return summary;
        }

        /// <summary>
        /// Create a summary string of all events in the given file statuses.
        /// </summary>
        /// <param name="rotatedFilesStatuses"> The collection of file statuses to query. </param>
        /// <returns> The summary information. </returns>
        public static object CreateEventsTable( RotatedFileStatus[] rotatedFilesStatuses ) 
        {
            PriroraAssert.Assert( rotatedFilesStatuses != null, "rotatedFilesStatuses != null" );

            // Events from all files are merged and ordered by sequence number, so the table reads
            // in one global order whatever the file order.
            FileEventRecord[] allEvents = rotatedFilesStatuses
                .SelectMany( s => s.EventsLog.AllEvents )
                .OrderBy( c => c.SequenceNumber )
                .ToArray();

            StringBuilder builder = new StringBuilder()
                .Append( "Total events: " ).Append( allEvents.Length ).AppendLine();

            // Columns are left-justified; the header line goes before the table.
            builder.Append( eventsTabulator.Tabulate( allEvents, false /* rightJustify */ ) );

            return builder;
        }

        /// <summary>
        /// Get the command object for printing the logs of 
        /// data-base files in the SolraLor snapshotter.
        /// </summary>
        public CmdBase Command 
        {
            get 
            {
                // With no rotator, null is returned instead of a command, and callers must allow
                // for that.
                if( fileRotator == null ) 
                {
                    return null;
                }

                return new Cmd( "SYNC",
                    "Print information about automatic SolraLor snapshot file sync.",
                    PrintEvents,
                    new SwitchArgument( 'v', VerboseArg, "Print verbose information.")
                );
            }
        }


        private void PrintEvents( UserArgumentValues args ) 
        {
            // Statuses are copied to an array once, so summary and table each read one consistent
            // set.
            var fileStatuses = fileRotator
                .AllFilesStatuses
                .ToArray();

            // Without the verbose switch only the summary is printed; with it, every event.
            var output = args.ArgumentIsPresent(VerboseArg) ?
                CreateEventsTable( fileStatuses ) : CreateSummary( fileStatuses );
            Console.WriteLine( output );
        }
    }
}
