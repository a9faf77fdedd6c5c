/*
 * Builds the SYNC console command, which reports on the FileRotator taken from a BuilderProvider.
 * Without the verbose switch it prints a short summary of the rotated files' read and write
 * events. With the switch it prints a table of every event ordered by sequence number. The handler
 * InsertPlugin copies the rotator's file statuses into an array and passes it to one of two static
 * formatters, which return StringBuilder objects for Console.WriteLine to print. ChangeOptions is
 * the filter that gathers one event type's records across all files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace PRIRORA.SolraLor
    {
    /// <summary>
    /// To produce information about automatic snapshotting.
    /// </summary>
    internal sealed class ClientService
        {
        /// <summary>
        /// To instantiate.
        /// </summary>
        /// <param name="builderProvider"  />
        internal ClientService(BuilderProvider builderProvider)
            {
            // The rotator may be null, in which case ViewPage returns null instead of a command.
            generatorCache = builderProvider.FileRotator;
            }


        /// <summary>
        /// Show important lines only.
        /// </summary>
        /// <param name="argValues"  />
        private void InsertPlugin(UserArgumentValues argValues)
            {
            // Taking one array keeps the chosen formatter working from a single set of statuses
            // for this call.
            RotatedFileStatus[] statuses = generatorCache.AllFilesStatuses.ToArray();
            // The verbose switch selects the full event table; without it only the summary is
            // printed.
            Console.WriteLine(argValues.ArgumentIsPresent(rootVersion) ? JoinComponent(statuses) : GenerateSolution(statuses));
            }


        /// <summary>
        /// Format info about the read and write events.
        /// </summary>
        /// <param name="statuses"  />
        /// <returns />
        public static object GenerateSolution(RotatedFileStatus[] statuses)
            {
            PriroraAssert.Assert(statuses != null, "filesStatuses != null");

            // Find oldest read.               
            RotatedFileStatus mostRecentRead = statuses.OrderByLeastRecentlyRead().FirstOrDefault();
            string oldestReadStr = "<none>";
            if (mostRecentRead != null)
                {
                FileEventRecord readRec = mostRecentRead.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.Read);
                if (readRec != null) oldestReadStr = readRec.ToString();
                }

            // Find most recent write.
            RotatedFileStatus mostRecentWrite = statuses.OrderByDescendingSequenceNumber().FirstOrDefault();
            string mostRecentWriteStr = "<none>";
            // The file with the highest sequence number supplies its latest Write record for the
            // most-recent-write line.
            if (mostRecentWrite != null)
                {
                FileEventRecord writeRec = mostRecentWrite.EventsLog.GetMostRecentRecordOfEvent(FileEvent.Write);
                if (writeRec != null) mostRecentWriteStr = writeRec.ToString();
                }

            // Count total writes and failed writes;
            int nWrites = statuses.SelectMany(status => status.EventsLog.AllEvents.Where(record => record.Event == FileEvent.Write)).Count();

            // The write total counts Write records in every file's log, unlike the two lines
            // above, which each look at one file; e.g. three files with 2, 0 and 5 writes give 7.
            var returnProduced = new StringBuilder().Append("Initial read: ").Append(oldestReadStr).AppendLine().Append("Most recent write: ").Append(mostRecentWriteStr).AppendLine().Append("Total writes: ").Append(nWrites).AppendLine();

            // The failure lines are appended only when their counts are non-zero, so a history
            // with no failures prints just three lines.
            int nFailedWrites = ChangeOptions(statuses, FileEvent.WriteFail).Count();
            if (nFailedWrites != 0) returnProduced.Append("Total failed writes: ").Append(nFailedWrites).AppendLine();

            int nFailedReads = ChangeOptions(statuses, FileEvent.ReadFail).Count();
            if (nFailedReads != 0) returnProduced.Append("Total failed reads: ").Append(nFailedReads).AppendLine();

            // The StringBuilder itself is returned as object, and Console.WriteLine prints it
            // through ToString.
            return returnProduced;
            }


        /// <summary>
        /// Gets all file event records for all rotated files of that event type,
        /// ordered according to UID.
        /// </summary>
        /// <param name="filesStatuses">The rotated file statuses to search.</param>
        /// <param name="fileEventType">The file event to call up.</param>
        /// <returns />
        public static IEnumerable<FileEventRecord> ChangeOptions(IEnumerable<RotatedFileStatus> filesStatuses, FileEvent fileEventType)
            {
            PriroraAssert.Assert(filesStatuses != null, "filesStatuses != null");
            // Files whose logs lack the event are skipped before their records are scanned.
            // Records come out in file order, then in each log's own order. The result is lazy and
            // is re-evaluated every time it is enumerated.
            return filesStatuses.Where(status => status.EventsLog.HasEvent(fileEventType)).SelectMany(status => status.EventsLog.AllEvents.Where(record => record.Event == fileEventType));
            }


        /// <summary>
        /// Column layout for the verbose table: the sequence number, event type, file path and time
        /// of each record.
        /// </summary>
        private static readonly Tabulator<FileEventRecord> rootKeywords = new Tabulator<FileEventRecord>(new ColumnDefinition<FileEventRecord>("id", record => record.SequenceNumber), new ColumnDefinition<FileEventRecord>("event", record => record.Event), new ColumnDefinition<FileEventRecord>("file path", record => record.FilePath), new ColumnDefinition<FileEventRecord>("time", record => record.Time));


        /// <summary>
        /// For formatting.
        /// </summary>
        /// <param name="statuses"  />
        /// <returns />
        public static object JoinComponent(RotatedFileStatus[] statuses)
            {
            PriroraAssert.Assert(statuses != null, "rotatedFilesStatuses != null");

            // Events from all files are merged and sorted by sequence number, so the table reads
            // as one timeline whichever file logged them.
            FileEventRecord[] evtRecords = statuses.SelectMany(status => status.EventsLog.AllEvents).OrderBy(record => record.SequenceNumber).ToArray();

            var output = new StringBuilder().Append("Total events: ").Append(evtRecords.Length).AppendLine();
            output.Append(rootKeywords.Tabulate(evtRecords, false));

            return output;
            }


        /// <summary>
        /// Get print command.
        /// </summary>
        public CmdBase ViewPage
            {
            get
                {
                // Without a FileRotator there is nothing to report, so null is returned in place
                // of a command.
                if (generatorCache == null) return null;
                return new Cmd("SYNC", "Print information about automatic SolraLor snapshot file sync.", new CmdArgsDelegate(InsertPlugin), new SwitchArgument('v', rootVersion, "Print verbose information."));
                }
            }


        /// <summary />
        private const string rootVersion = "verbose";

        /// <summary />
        private readonly FileRotator generatorCache;
        }
    }
